// Stand-in for the app's REST API and blob storage (not the real backend): the store: book lists,
// book detail, app config, search, authors, the author's sales report, ratings and samples.
namespace BookServer
{
    public static class StoreEndpoints
    {
        private const int NewArrivalCount = 6;
        private const int TopAuthorCount = 10;

        public static void MapStore(this WebApplication app)
        {
            MapList(app, "ws/store/books", state => state.Books);
            MapList(app, "ws/store/ebooks", state => state.Books.Where(x => x.BookType == BookType.Ebook));
            MapList(app, "ws/store/audiobooks", state => state.Books.Where(x => x.BookType == BookType.Audio));
            MapList(app, "ws/store/free-books", state => state.Books.Where(x => x.IsFree));
            MapList(app, "ws/store/new-arrivals", state => state.Books.Take(NewArrivalCount));
            MapList(app, "ws/store/top-sellers", state => state.Books.Where(x => state.SalesCount(x.Id) > 0).OrderByDescending(x => state.SalesCount(x.Id)));
            app.MapGet("ws/store/book-detail", (string bookId, HttpRequest request, ServerState state, BookViews views) =>
            {
                lock (state.Gate)
                {
                    var book = state.FindBook(bookId);
                    return Results.Json(book == null ? null : views.Info(book, request.BaseUrl()));
                }
            });
            app.MapGet("ws/app-config", (ServerState state) => state.AppConfig);
            app.MapGet("ws/search-options", (ServerState state) => new SearchOptionsReply(
                state.Books.SelectMany(x => x.Subjects).Distinct(StringComparer.OrdinalIgnoreCase).Order().ToList(),
                state.Books.Select(x => x.BookType.ToString()).Distinct().Order().ToList(),
                state.Books.Select(x => x.Language).Distinct().Order().ToList()));
            app.MapPost("ws/search/category", (SearchBody body, HttpRequest request, ServerState state, BookViews views) =>
            {
                lock (state.Gate)
                {
                    var books = state.Books.Where(x => Matches(body.Subject, x.Subjects) && Matches(body.FormatType, new[] { x.BookType.ToString() })
                        && Matches(body.Language, new[] { x.Language }) && HasWords(x, body.Key, state));
                    return views.Infos(books, request.BaseUrl());
                }
            });
            app.MapGet("ws/search/key", (HttpRequest request, ServerState state, BookViews views, string term = null) =>
            {
                lock (state.Gate)
                {
                    return views.Infos(string.IsNullOrWhiteSpace(term) ? Enumerable.Empty<Book>() : state.Books.Where(x => HasWords(x, term, state)), request.BaseUrl());
                }
            });
            MapAuthors(app);
            MapReports(app);
            app.MapGet("ws/store/book-rating", (string bookId, ServerState state) =>
            {
                lock (state.Gate)
                {
                    var ratings = state.Ratings.Where(x => x.BookId == bookId).OrderByDescending(x => x.CreatedDate);
                    return new RatingsReply(bookId, ratings.Select(x => new ReviewReply(x.CreatedDate, x.Rating, x.Review)).ToList());
                }
            });
            app.MapGet("ws/store/sample/ebook", (string bookId, ServerState state, BookFiles files) =>
            {
                var book = state.FindBook(bookId);
                return Results.Json(book == null || book.BookType == BookType.Audio ? null : Sample(book, state, files.Epub(book)));
            });
            app.MapGet("ws/store/sample/detail", (string bookId, HttpRequest request, ServerState state) =>
            {
                var book = state.FindBook(bookId);
                var link = $"{request.BaseUrl()}/samples/{bookId}.m4b";
                return Results.Json(book?.BookType != BookType.Audio ? null : new AudioSampleReply(book.Id, book.BookType.ToString(), link, link, link, link));
            });
        }

        private static void MapList(WebApplication app, string route, Func<ServerState, IEnumerable<Book>> list)
        {
            app.MapGet(route, (HttpRequest request, ServerState state, BookViews views, int currentPage = 0, int pageSize = 0) =>
            {
                lock (state.Gate)
                {
                    return views.Infos(list(state).Page(currentPage, pageSize), request.BaseUrl());
                }
            });
        }

        private static void MapAuthors(WebApplication app)
        {
            app.MapGet("ws/author-profile-info/all", (HttpRequest request, ServerState state, BookViews views, int currentPage = 0, int pageSize = 0) =>
            {
                lock (state.Gate)
                {
                    var authors = state.Authors.Values.OrderBy(x => x.LastName).ThenBy(x => x.FirstName);
                    return authors.Page(currentPage, pageSize).Select(x => views.Profile(x, request.BaseUrl())).ToList();
                }
            });
            app.MapGet("ws/author-profile-info/top-rated", (HttpRequest request, ServerState state, BookViews views) =>
            {
                lock (state.Gate)
                {
                    var rated = state.Authors.Values
                        .Select(x => (Author: x, Ratings: state.Ratings.Where(r => state.FindBook(r.BookId)?.AuthorIds.Contains(x.Id) == true).ToList()))
                        .Where(x => x.Ratings.Count > 0)
                        .OrderByDescending(x => x.Ratings.Average(r => r.Rating)).ThenByDescending(x => x.Ratings.Count);
                    return rated.Take(TopAuthorCount).Select(x => views.Profile(x.Author, request.BaseUrl())).ToList();
                }
            });
            app.MapGet("ws/author-profile-info", (string authorId, HttpRequest request, ServerState state, BookViews views) =>
            {
                lock (state.Gate)
                {
                    return Results.Json(state.Authors.TryGetValue(authorId ?? string.Empty, out var author) ? views.Profile(author, request.BaseUrl()) : null);
                }
            });
        }

        /// <summary>
        /// Sales figures are the signed-in author's own: other books are left out.
        /// </summary>
        private static void MapReports(WebApplication app)
        {
            app.MapGet("ws/reports/author/author-id", (HttpContext context) => Results.Json(context.CurrentUser().AuthorId ?? string.Empty)).RequireBearer();
            app.MapPost("ws/reports/author/sales-count", (List<string> bookIds, HttpContext context, ServerState state) =>
            {
                lock (state.Gate)
                {
                    var authorId = context.CurrentUser().AuthorId;
                    return bookIds.Distinct().Select(state.FindBook)
                        .Where(x => x != null && authorId != null && x.AuthorIds.Contains(authorId))
                        .Select(x => new SalesReportReply(x.Id, state.SalesCount(x.Id))).ToList();
                }
            }).RequireBearer();
        }

        /// <summary>
        /// The first third of the book (one section at least), measured as a book of its own.
        /// </summary>
        private static EbookSampleReply Sample(Book book, ServerState state, EpubFile file)
        {
            var sections = file.Sections.Take(Math.Max(1, file.Sections.Count / 3)).ToList();
            var meta = EbookMeta.Build(book, state.AuthorNames(book), file, sections);
            return new EbookSampleReply(sections.Select(x => new SampleContentReply(x.FilePath, x.HtmlContent, x.Length, x.StartLength)).ToList(), meta);
        }

        private static bool Matches(string filter, IEnumerable<string> values)
        {
            return string.IsNullOrWhiteSpace(filter) || values.Any(x => string.Equals(x, filter.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Every word of the keywords is in the title, subtitle, summary, an author's name or a
        /// subject (any case).
        /// </summary>
        private static bool HasWords(Book book, string keywords, ServerState state)
        {
            if (string.IsNullOrWhiteSpace(keywords))
            {
                return true;
            }
            var text = string.Join(" ", new[] { book.Title, book.SubTitle, book.Summary }.Concat(book.Subjects).Concat(state.AuthorNames(book)));
            return keywords.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(word => text.Contains(word, StringComparison.OrdinalIgnoreCase));
        }
    }
}
