using System.IO;
using System.Linq;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.ViewModels;
using TalveVio.Tests.Remote;
using Xamarin.Forms;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The signed-in user's shelf: downloading, reading, rating, the mini player and samples.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class ShelfJobsTests
    {
        private readonly AppFixture app;
        private readonly ShelfViewModel shelf;

        public ShelfJobsTests(AppFixture app)
        {
            this.app = app;
            app.SignIn("buyer@talvevio.test", "Buyer-2024");
            app.ShowHome();
            shelf = app.ShowTab<ShelfViewModel>();
            app.WaitUntil(() => shelf.BooksInShelf.Count == 3 && !shelf.IsRefreshingShelf, "the buyer's shelf");
        }

        [Fact]
        public void ShelfRefreshesAndDownloadsABook()
        {
            var settings = new SettingService();
            var progress = new ReadingProgress { BookId = Seed.HighlandRain, Chapter = "chapter-1", Position = 1, Status = "InProgress", LastSync = System.DateTime.UtcNow };
            Assert.True(new ReadingProgressService(settings, new WebRequestProvider(settings, () => null)).SaveProgressAsync(progress).Result);
            app.Execute(shelf.RefreshShelfCommand);
            app.WaitUntil(() => shelf.BooksInShelfInProgress.Any(x => x.Id == Seed.HighlandRain), "the server's progress on the shelf");
            var book = Book(Seed.HighlandRain);

            app.Execute(shelf.DownloadEBookCommand, book);

            app.WaitUntil(() => Book(Seed.HighlandRain).IsAlreadyDownloaded, "the download");
            Assert.True(File.Exists(new LocalCacheService(new CacheService()).GetLocalFilePathById(book.Id, book.Type)));
            Assert.Equal(new[] { "Ebook", "Ebook", "Audio" }, app.OnUi(() => shelf.BooksInShelf.Select(x => x.Type.ToString()).OrderByDescending(x => x).ToArray()));
        }

        [Fact]
        public void DownloadedEbookOpensAndItsProgressIsSaved()
        {
            var reader = OpenInReader(Seed.SaltRoad);
            var section = app.OnUi(() => reader.CurrentLoadedSection);

            app.Execute(reader.HandlePageChangedCommand, new PageChange { CurrentPage = 2, TotalPages = 4, Position = 42 });

            var repository = new EBookShelfRepositoryService(new BookShelfLocalStoreFactory());
            app.WaitUntil(() => repository.GetReadingProgressForBookAsync(Seed.SaltRoad).Result?.Position == 42, "the progress saved on the device");
            var settings = new SettingService();
            var progressService = new ReadingProgressService(settings, new WebRequestProvider(settings, () => null));
            ReadingProgress saved = null;
            app.WaitUntil(() => (saved = progressService.FetchAllReadingProgressAsync().Result.SingleOrDefault(x => x.BookId == Seed.SaltRoad))?.Position == 42, "the progress saved on the server");
            Assert.Equal((section.ContentId, "InProgress"), (saved.Chapter, saved.Status));
            app.Execute(reader.GoBackCommand);
        }

        [Fact]
        public void MiniPlayerResumesTheLastBook()
        {
            var reader = OpenInReader(Seed.SaltRoad);
            app.Execute(reader.GoBackCommand);
            app.WaitUntil(() => app.ViewModel<EbookReaderViewModel>() == null, "the reader closes");
            var miniPlayer = app.ViewModel<MiniPlayerViewModel>();
            Assert.True(app.OnUi(() => miniPlayer.IsActive));

            app.Execute(miniPlayer.OpenCurrentEBookCommand);

            app.WaitUntil(() => app.ViewModel<EbookReaderViewModel>()?.CurrentEbook?.Id == Seed.SaltRoad, "the reader opens the same book");
            app.Execute(app.ViewModel<EbookReaderViewModel>().GoBackCommand);
        }

        [Fact]
        public void RatingIsSent()
        {
            app.Execute(shelf.ReviewEBookCommand, Book(Seed.HighlandRain));
            app.WaitUntil(() => app.ViewModel<RateBookViewModel>()?.CurrentEbook != null, "the rating dialog");
            var rating = app.ViewModel<RateBookViewModel>();
            Assert.False(app.OnUi(() => rating.SubmitRatingCommand.CanExecute(null)));

            app.OnUi(() =>
            {
                rating.RatingValue = 5;
                rating.ReviewComment = "Rain on every page.";
            });
            app.Execute(rating.SubmitRatingCommand);

            app.WaitUntil(() => app.ViewModel<RateBookViewModel>() == null, "the dialog closes");
            var settings = new SettingService();
            var cache = new CacheService();
            cache.ClearAll();
            var ratings = new BookRatingService(settings, new WebRequestProvider(settings, () => null), cache).GetAllRatingAsync(Seed.HighlandRain).Result;
            Assert.Contains(ratings, x => x.Rating == 5 && x.Review == "Rain on every page.");
            app.WaitUntil(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0, "the thank-you message goes away", 10);
        }

        [Fact]
        public void SampleOpens()
        {
            var store = app.ShowTab<BookStoreViewModel>();
            app.WaitUntil(() => store.BooksInStore.Any(x => x.Id == Seed.CountingStars), "the store");

            app.Execute(store.OpenEBookCommand, app.OnUi(() => store.BooksInStore.First(x => x.Id == Seed.CountingStars)));
            app.WaitUntil(() => app.ViewModel<BookDetailViewModel>()?.ShowBuyButton == true, "the book detail of a book not bought");
            app.Execute(app.ViewModel<BookDetailViewModel>().SampleEbookCommand);

            app.WaitUntil(() => app.ViewModel<SampleEBookViewModel>()?.CurrentEbookSample?.SampleContents?.Count > 0, "the sample");
            Assert.Equal(Seed.CountingStars, app.OnUi(() => app.ViewModel<SampleEBookViewModel>().CurrentEbook.Id));
        }

        private ShelfItemViewModel Book(string id)
        {
            return app.OnUi(() => shelf.BooksInShelf.First(x => x.Id == id));
        }

        private EbookReaderViewModel OpenInReader(string id)
        {
            app.Execute(shelf.OpenEBookCommand, Book(id));
            app.WaitUntil(() => app.ViewModel<EbookReaderViewModel>()?.CurrentLoadedContent != null, "the reader shows the book");
            return app.ViewModel<EbookReaderViewModel>();
        }
    }
}
