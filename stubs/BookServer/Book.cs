// Stand-in for the app's REST API and blob storage (not the real backend): a book of the
// catalogue with its text (e-books) or chapter list (audiobooks), as the seed file gives it.
namespace BookServer
{
    public class Book
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public string Summary { get; set; }

        public List<string> AuthorIds { get; set; } = new List<string>();

        public List<string> Subjects { get; set; } = new List<string>();

        /// <summary>
        /// Price by currency (USD, ETB); empty for free books.
        /// </summary>
        public Dictionary<string, decimal> Prices { get; set; } = new Dictionary<string, decimal>();

        public bool IsFree { get; set; }

        public DateTime CreatedDate { get; set; }

        public string PublishedDate { get; set; }

        public string Publisher { get; set; }

        public string Language { get; set; }

        public BookType BookType { get; set; }

        public bool ForceLandscapeMode { get; set; }

        public List<BookSection> Sections { get; set; } = new List<BookSection>();

        public List<AudioChapter> Chapters { get; set; } = new List<AudioChapter>();

        /// <summary>
        /// The file's key in the book container: a flat name, safe in an unescaped query.
        /// </summary>
        public string FileUri => Id + (BookType == BookType.Audio ? ".m4b" : ".epub");
    }
}
