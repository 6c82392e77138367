// Stand-in for the app's REST API and blob storage (not the real backend): a book as the store
// lists send it (BookInfo) and as the shelf sends it (BookShelfItem).
namespace BookServer
{
    public class BookReply
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public string Summary { get; set; }

        public List<PersonReply> Authors { get; set; }

        public List<string> Subjects { get; set; }

        public string BookFileUri { get; set; }

        public string CoverImageFileUri { get; set; }

        public DateTime CreatedDate { get; set; }

        public bool ForceLandscapeMode { get; set; }

        public string Language { get; set; }

        public string PublishedDate { get; set; }

        public string Publisher { get; set; }

        public BookType BookType { get; set; }
    }

    public class BookInfoReply : BookReply
    {
        public List<PriceReply> PriceInfos { get; set; }

        public bool IsFree { get; set; }
    }

    public class BookShelfItemReply : BookReply
    {
        public long BookFileSize { get; set; }

        public bool HasToC { get; set; }

        public string ContentMetaJson { get; set; }

        public string HlsStreamingUri { get; set; }

        public string DashStreamingUri { get; set; }

        public string SmoothStreamingUri { get; set; }
    }
}
