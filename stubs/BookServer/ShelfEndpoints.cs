// Stand-in for the app's REST API and blob storage (not the real backend): the signed-in user's
// shelf: its books, free books added to it, reading progress, ratings, file links and the
// streamed e-book. Book content is served only for books on the caller's shelf; others get 404.
namespace BookServer
{
    public static class ShelfEndpoints
    {
        private static readonly string[] ProgressStates = { "InProgress", "Completed" };

        public static void MapShelf(this WebApplication app)
        {
            app.MapGet("ws/shelf/book-info", (HttpContext context, ServerState state, BookViews views) =>
            {
                lock (state.Gate)
                {
                    var user = context.CurrentUser();
                    return user.Shelf.OrderByDescending(x => x.Value).Select(x => views.ShelfItem(state.FindBook(x.Key), user, context.Request.BaseUrl())).ToList();
                }
            }).RequireBearer();
            app.MapGet("ws/shelf/book-detail", (string bookId, HttpContext context, ServerState state, BookViews views) =>
            {
                lock (state.Gate)
                {
                    var book = OwnedBook(context, state, bookId);
                    return book == null ? NotOnShelf() : Results.Json(views.ShelfItem(book, context.CurrentUser(), context.Request.BaseUrl()));
                }
            }).RequireBearer();
            app.MapPost("ws/shelf/add/free", (string bookId, HttpContext context, ServerState state) =>
            {
                lock (state.Gate)
                {
                    var book = state.FindBook(bookId);
                    if (book == null || !book.IsFree)
                    {
                        return false;
                    }
                    context.CurrentUser().Shelf.TryAdd(book.Id, DateTime.UtcNow);
                    return true;
                }
            }).RequireBearer();
            MapProgress(app);
            app.MapPost("ws/book/rate", Rate);
            MapFileLinks(app);
        }

        private static void MapProgress(WebApplication app)
        {
            app.MapGet("ws/shelf/reading-progresses", (HttpContext context, ServerState state) =>
            {
                lock (state.Gate)
                {
                    return context.CurrentUser().Progress.Values.OrderByDescending(x => x.LastSync).ToList();
                }
            }).RequireBearer();
            // One entry per user and book; an update older than the saved one is not taken.
            app.MapPost("ws/shelf/track-progress", (ReadingProgressBody body, HttpContext context, ServerState state) =>
            {
                lock (state.Gate)
                {
                    var user = context.CurrentUser();
                    if (OwnedBook(context, state, body.BookId) == null || (body.Status != null && !ProgressStates.Contains(body.Status)) || body.Position < 0)
                    {
                        return false;
                    }
                    var lastSync = body.LastSync == default ? DateTime.UtcNow : body.LastSync.ToUniversalTime();
                    if (user.Progress.TryGetValue(body.BookId, out var saved) && saved.LastSync > lastSync)
                    {
                        return false;
                    }
                    user.Progress[body.BookId] = body with { LastSync = lastSync };
                    return true;
                }
            }).RequireBearer();
        }

        /// <summary>
        /// Never an error status, since the app cannot handle one here: a refused rating (not
        /// signed in, not on the shelf, outside 1-5) is false. A second rating replaces the first.
        /// </summary>
        private static bool Rate(RatingBody body, HttpContext context, ServerState state, SessionService sessions)
        {
            var user = sessions.Authenticate(context.Request.Headers.Authorization);
            lock (state.Gate)
            {
                var bookId = body.BookId.ToString();
                if (user == null || body.Rating < 1 || body.Rating > 5 || !user.Shelf.ContainsKey(bookId))
                {
                    return false;
                }
                state.Ratings.RemoveAll(x => x.UserId == user.Id && x.BookId == bookId);
                state.Ratings.Add(new RatingRecord { UserId = user.Id, BookId = bookId, Rating = body.Rating, Review = body.Review, CreatedDate = DateTime.UtcNow });
                return true;
            }
        }

        private static void MapFileLinks(WebApplication app)
        {
            app.MapGet("ws/shelf/file-uri", (string fileUri, HttpContext context, ServerState state, BookViews views, string container = null) =>
            {
                if (container == null || container != state.AppConfig.Find(x => x.Key == "BookFileContainerName")?.Value)
                {
                    return Results.Json(new MessageReply("No such container."), statusCode: StatusCodes.Status404NotFound);
                }
                lock (state.Gate)
                {
                    var book = state.Books.FirstOrDefault(x => x.FileUri == fileUri);
                    return book == null || OwnedBook(context, state, book.Id) == null
                        ? NotOnShelf()
                        : Results.Json(views.FileLink(context.CurrentUser(), book, context.Request.BaseUrl()));
                }
            }).RequireBearer();
            app.MapGet("ws/ebook/meta", (string bookId, HttpContext context, ServerState state, BookFiles files, string fileUri = null) =>
            {
                lock (state.Gate)
                {
                    var book = OwnedEbook(context, state, bookId, fileUri);
                    if (book == null)
                    {
                        return NotOnShelf();
                    }
                    var file = files.Epub(book);
                    return Results.Json(EbookMeta.Build(book, state.AuthorNames(book), file, file.Sections));
                }
            }).RequireBearer();
            app.MapGet("ws/ebook/content", (string bookId, string contentId, HttpContext context, ServerState state, BookFiles files, string fileUri = null) =>
            {
                lock (state.Gate)
                {
                    var book = OwnedEbook(context, state, bookId, fileUri);
                    var section = book == null ? null : files.Epub(book).Sections.FirstOrDefault(x => string.Equals(x.FilePath, contentId, StringComparison.OrdinalIgnoreCase));
                    return section == null ? NotOnShelf() : Results.Json(new SectionContentReply(section.FilePath, section.HtmlContent));
                }
            }).RequireBearer();
        }

        private static Book OwnedBook(HttpContext context, ServerState state, string bookId)
        {
            return bookId != null && context.CurrentUser().Shelf.ContainsKey(bookId) ? state.FindBook(bookId) : null;
        }

        /// <summary>
        /// An e-book on the caller's shelf; a file key, when sent, must be the book's.
        /// </summary>
        private static Book OwnedEbook(HttpContext context, ServerState state, string bookId, string fileUri)
        {
            var book = OwnedBook(context, state, bookId);
            return book != null && book.BookType != BookType.Audio && (string.IsNullOrEmpty(fileUri) || fileUri == book.FileUri) ? book : null;
        }

        private static IResult NotOnShelf()
        {
            return Results.Json(new MessageReply("The book is not on your shelf."), statusCode: StatusCodes.Status404NotFound);
        }
    }
}
