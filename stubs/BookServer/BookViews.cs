// Stand-in for the app's REST API and blob storage (not the real backend): turns catalogue books
// and authors into the app's reply shapes (lists never null, absolute image links, signed
// per-user streaming links on shelf audiobooks). Call with the state's Gate held.
using System.Globalization;
using System.Text.Json;

namespace BookServer
{
    public class BookViews
    {
        private readonly BookFiles files;
        private readonly ServerState state;
        private readonly TokenService tokens;

        public BookViews(ServerState state, BookFiles files, TokenService tokens)
        {
            this.state = state;
            this.files = files;
            this.tokens = tokens;
        }

        public BookInfoReply Info(Book book, string baseUrl)
        {
            var reply = Fill(new BookInfoReply(), book, baseUrl);
            reply.IsFree = book.IsFree;
            reply.PriceInfos = book.IsFree ? new List<PriceReply>() : book.Prices.Select(x => new PriceReply(x.Key, x.Value, PriceDisplay(x.Key, x.Value))).ToList();
            return reply;
        }

        public List<BookInfoReply> Infos(IEnumerable<Book> books, string baseUrl)
        {
            return books.Select(x => Info(x, baseUrl)).ToList();
        }

        public BookShelfItemReply ShelfItem(Book book, UserAccount user, string baseUrl)
        {
            var reply = Fill(new BookShelfItemReply(), book, baseUrl);
            reply.BookFileSize = files.Bytes(book).Length;
            reply.HasToC = book.BookType != BookType.Audio;
            if (book.BookType == BookType.Audio)
            {
                reply.ContentMetaJson = JsonSerializer.Serialize(ChapterMetas(book));
                var link = FileLink(user, book, baseUrl);
                reply.HlsStreamingUri = link;
                reply.DashStreamingUri = link;
                reply.SmoothStreamingUri = link;
            }
            return reply;
        }

        public string FileLink(UserAccount user, Book book, string baseUrl)
        {
            return $"{baseUrl}/files/{tokens.SignFileLink(user.Id, book.FileUri)}";
        }

        public AuthorProfileReply Profile(Author author, string baseUrl)
        {
            var books = state.Books.Where(x => x.AuthorIds.Contains(author.Id));
            return new AuthorProfileReply(author.Id, author.FirstName, author.LastName, $"{baseUrl}/images/{author.Id}.png", author.Biography, Infos(books, baseUrl));
        }

        private static List<ChapterMeta> ChapterMetas(Book book)
        {
            var start = TimeSpan.Zero;
            var chapters = new List<ChapterMeta>();
            foreach (var chapter in book.Chapters)
            {
                var end = start + TimeSpan.FromSeconds(chapter.Seconds);
                chapters.Add(new ChapterMeta(chapter.Title, start, end));
                start = end;
            }
            return chapters;
        }

        private static string PriceDisplay(string currency, decimal price)
        {
            var amount = price.ToString("0.00", CultureInfo.InvariantCulture);
            return currency == "USD" ? "$" + amount : amount + " " + currency;
        }

        private T Fill<T>(T reply, Book book, string baseUrl)
            where T : BookReply
        {
            reply.Id = book.Id;
            reply.Title = book.Title;
            reply.SubTitle = book.SubTitle;
            reply.Summary = book.Summary;
            reply.Authors = book.AuthorIds.Select(x => state.Authors[x]).Select(x => new PersonReply(x.Id, x.FirstName, x.LastName)).ToList();
            reply.Subjects = book.Subjects.ToList();
            reply.BookFileUri = book.FileUri;
            reply.CoverImageFileUri = $"{baseUrl}/images/{book.Id}.png";
            reply.CreatedDate = book.CreatedDate;
            reply.ForceLandscapeMode = book.ForceLandscapeMode;
            reply.Language = book.Language;
            reply.PublishedDate = book.PublishedDate;
            reply.Publisher = book.Publisher;
            reply.BookType = book.BookType;
            return reply;
        }
    }
}
