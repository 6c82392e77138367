/*
 * Browses the store through the shared AppFixture: the home page lists, the store tabs with
 * paging, a category page, search, the authors tab, an author's profile and sales report, and
 * e-book and audio samples. Counts match the server's seed data. Tests that go offline or change
 * the endpoint put things back in finally. Several tests check that a page left by back stops
 * following the network or stops its timer.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediaManager;
using MediaManager.Player;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Account;
using TalveVio.Mobile.ViewModels.Popups;
using TalveVio.Mobile.ViewModels.Store;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// Browsing the store: the home lists, the store tabs, a category, search, the authors and a
    /// book's samples.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class StoreJobsTests
    {
        private readonly AppFixture app;

        public StoreJobsTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void HomeListsLoadAndLogInIsOfferedOnlyOnline()
        {
            // Signing out first makes Log In something the home page should offer.
            app.SignOut();
            var home = app.ShowHome();
            // ButtonFor gives the button bound to the command, so its IsEnabled follows the
            // command's CanExecute.
            var logIn = app.ButtonFor(home.GotoLoginCommand);

            // The counts come from the seed: four free e-books and three books in the category
            // list, and the top authors only need to be non-empty.
            app.WaitUntil(() => home.FreeEBooksList.Count == 4 && home.BooksForCategoryList.Count == 3 && home.TopAuthors.Count > 0, "every home list loads");

            Assert.Equal(6, app.OnUi(() => home.NewArrivalBooks.Count));
            // Free books carry no Price at all.
            Assert.All(app.OnUi(() => home.FreeEBooksList.ToList()), x => Assert.Null(x.Price));
            app.WaitUntil(() => logIn.IsEnabled, "Log In offered to a signed-out user");
            // Going offline must disable Log In; the network is restored in finally, after which
            // Log In must be enabled again.
            app.OnUi(() => Connectivity.SimulateNetworkAccess(NetworkAccess.None));
            try
            {
                app.WaitUntil(() => !logIn.IsEnabled, "Log In disabled offline");
            }
            finally
            {
                app.OnUi(() => Connectivity.SimulateNetworkAccess(NetworkAccess.Internet));
            }
            app.WaitUntil(() => logIn.IsEnabled, "Log In enabled again online");
        }

        [Fact]
        public void StoreTabsLoadAndPage()
        {
            var store = app.ShowTab<BookStoreViewModel>();
            // The first page of all books holds nine.
            app.WaitUntil(() => store.BooksInStore.Count == 9 && !store.IsLoadingAllBooks, "the first page of all books");
            var settings = app.Resolve<ISettingService>();
            // An unreachable endpoint makes the audiobooks tab fail; the wait needs only the
            // loading flag to clear, so a failed load must still end loading. The fixture server's
            // URL is put back in finally.
            settings.BookStoreEndPoint = "http://127.0.0.1:9/";
            try
            {
                app.OnUi(() => store.SelectedTabIndex = 1);
                app.WaitUntil(() => !store.IsLoadingAudioBooks, "the audiobooks fail to load while the server is unreachable");
            }
            finally
            {
                settings.BookStoreEndPoint = app.Server.BaseUrl;
            }
            // Switching to tab 0 and back to tab 1 loads the audiobooks again with the server
            // reachable, so a failed load must not block a later one.
            app.OnUi(() => store.SelectedTabIndex = 0);

            app.OnUi(() => store.SelectedTabIndex = 1);
            app.WaitUntil(() => store.AudioBooksInStore.Count == 3, "the audiobooks tab");
            // Two more page loads follow, and the store must still hold exactly nine distinct book
            // ids afterwards.
            app.Execute(store.LoadMoreBooksCommand);
            app.WaitUntil(() => !store.IsLoadingAllBooks, "the next page of all books");
            app.Execute(store.LoadMoreBooksCommand);
            app.WaitUntil(() => !store.IsLoadingAllBooks, "the next page again");

            Assert.Equal(9, app.OnUi(() => store.BooksInStore.Select(x => x.Id).Distinct().Count()));
            Assert.Contains(app.OnUi(() => store.BookCategory.ToList()), x => x.OptionTitle == "kids");
        }

        [Fact]
        public void CategoryListLoads()
        {
            app.Execute(app.ShowHome().GotoStoreKidsCategoryCommand);

            // The kids category of the seed holds three books.
            app.WaitUntil(() => app.ViewModel<BookStoreFilteredViewModel>()?.BooksInCategory.Count == 3, "the kids category");
            var left = app.ViewModel<BookStoreFilteredViewModel>();
            Assert.Equal("kids", app.OnUi(() => left.Category));
            // The phone's back button leaves the category page.
            ActivityHost.Back();
            app.Execute(app.ShowHome().GotoStoreKidsCategoryCommand);
            // Reopening the category must create a new view model (again != left) with the same
            // three books.
            app.WaitUntil(() => app.ViewModel<BookStoreFilteredViewModel>() is { } again && again != left && again.BooksInCategory.Count == 3, "the kids category again");
            var shown = app.ViewModel<BookStoreFilteredViewModel>();
            // While offline, only the page on screen follows the network; the page left by back
            // keeps IsOffline false.
            app.OnUi(() => Connectivity.SimulateNetworkAccess(NetworkAccess.None));
            try
            {
                Assert.True(app.OnUi(() => shown.IsOffline));
                Assert.False(app.OnUi(() => left.IsOffline));
            }
            finally
            {
                app.OnUi(() => Connectivity.SimulateNetworkAccess(NetworkAccess.Internet));
            }
        }

        [Fact]
        public void SearchFindsBooksAndKeepsAnAmpersandInTheTerm()
        {
            var store = app.ShowTab<BookStoreViewModel>();
            app.OnUi(() => store.SearchText = "salt road");

            app.Execute(store.SearchCommand);

            // "salt road" must find two entries, the e-book and the audiobook of the same title.
            app.WaitUntil(() => app.ViewModel<SearchViewModel>()?.BooksInStore.Count == 2, "the e-book and the audiobook of The Salt Road");
            var search = app.ViewModel<SearchViewModel>();
            // The second term contains an ampersand; the search must finish and list no books.
            app.OnUi(() => search.SearchText = "salt & pepper");
            app.Execute(search.SearchCommand);
            app.WaitUntil(() => !search.IsBusy, "the second search");
            Assert.Empty(app.OnUi(() => search.BooksInStore.ToList()));
        }

        [Fact]
        public void AllAuthorsOpenTheStoresAuthorsTab()
        {
            // The store view model is resolved directly and reset to tab 0, so the later switch to
            // tab 4 can be seen.
            var store = app.Resolve<BookStoreViewModel>();
            app.OnUi(() => store.SelectedTabIndex = 0);

            app.Execute(app.ShowHome().GotoAllAuthorsCommand);

            // Tab index 4 is the authors tab, and it must list all four seeded authors.
            app.WaitUntil(() => app.ViewModel<BookStoreViewModel>()?.SelectedTabIndex == 4 && store.AuthorsInStore.Count == 4, "the store's authors tab lists every author");
        }

        [Fact]
        public void AuthorProfileLoadsWithBooksAndTheAuthorsOwnSalesReport()
        {
            app.SignIn(Seed.AuthorEmail, Seed.AuthorPassword);
            var home = app.ShowHome();
            app.WaitUntil(() => home.TopAuthors.Any(x => x.Id == Seed.MeronTadesse), "the top authors");

            var author = app.OnUi(() => home.TopAuthors.First(x => x.Id == Seed.MeronTadesse));
            var reportedOffUi = false;

            // The handler is attached in the same UI-thread call that opens the profile, so it
            // sees every change to the sales report; the flag turns true if any change arrives off
            // the UI thread.
            app.OnUi(() =>
            {
                home.OpenAuthorProfileCommand.Execute(author);
                ((INotifyCollectionChanged)app.ViewModel<AuthorProfileViewModel>().BookSalesReport).CollectionChanged += (sender, e) => reportedOffUi |= !UiThread.IsCurrent;
            });

            app.WaitUntil(() => app.ViewModel<AuthorProfileViewModel>()?.BookSalesReport.Count > 0, "the profile and the sales report");
            var profile = app.ViewModel<AuthorProfileViewModel>();
            Assert.False(reportedOffUi);
            // Signed in as this author, the profile must be marked as the author's own and report
            // one sales entry per book, each entry's BookId matching its book's Id.
            Assert.True(app.OnUi(() => profile.IsLoggedInUserCurrentAuthor));
            Assert.Equal(app.OnUi(() => profile.Profile.BooksByAuthor.Count), app.OnUi(() => profile.BookSalesReport.Count));
            Assert.All(app.OnUi(() => profile.BookSalesReport.ToList()), x => Assert.Equal(x.BookId, x.BookDetail.Id));
            // Every priced book must be priced in the currency stored in settings.
            var currency = app.Resolve<ISettingService>()["currency"];
            Assert.All(app.OnUi(() => profile.Profile.BooksByAuthor.Where(x => !x.IsFree).ToList()), x => Assert.Equal(currency, x.Price?.CurrencyType));

            // With the cache cleared and the network off, the profile must still open, finish
            // loading, recognise the signed-in author and raise no message popup.
            app.Resolve<ICacheService>().ClearAll();
            app.OnUi(() => Connectivity.SimulateNetworkAccess(NetworkAccess.None));
            try
            {
                app.Execute(app.ShowHome().OpenAuthorProfileCommand, author);
                app.WaitUntil(() => app.ViewModel<AuthorProfileViewModel>() is { } offline && offline != profile && !offline.IsBusy, "the profile opens offline with nothing cached");
                Assert.True(app.OnUi(() => app.ViewModel<AuthorProfileViewModel>().IsLoggedInUserCurrentAuthor));
                Assert.Null(app.ViewModel<MessagePopupViewModel>());
            }
            finally
            {
                app.OnUi(() => Connectivity.SimulateNetworkAccess(NetworkAccess.Internet));
            }
        }

        [Fact]
        public async Task AuthorProfileSendsASessionThatCannotBeRenewedToSignIn()
        {
            app.SignIn(Seed.ReaderEmail, Seed.ReaderPassword);
            var home = app.ShowHome();
            app.WaitUntil(() => home.TopAuthors.Count > 0, "the top authors");
            var settings = app.Resolve<ISettingService>();
            // An expired access token from the server together with an empty refresh token leaves
            // a session that cannot be renewed, so opening a profile must lead to the sign-in
            // page; finally signs out so later tests start signed out.
            settings.AuthAccessToken = (await app.Server.ExpiredTokensAsync(Seed.ReaderEmail)).AccessToken;
            settings.AuthRefreshToken = string.Empty;
            try
            {
                app.Execute(home.OpenAuthorProfileCommand, app.OnUi(() => home.TopAuthors.First()));

                app.WaitUntil(() => app.ViewModel<SignInViewModel>() != null, "the sign-in page");
            }
            finally
            {
                app.SignOut();
            }
        }

        [Fact]
        public void SampleOpensAndItsPanelsTimerEndsOnceLeftByBack()
        {
            var store = app.ShowTab<BookStoreViewModel>();
            app.WaitUntil(() => store.BooksInStore.Any(x => x.Id == Seed.CountingStars), "the store");

            app.Execute(store.OpenEBookCommand, app.OnUi(() => store.BooksInStore.First(x => x.Id == Seed.CountingStars)));
            // ShowBuyButton being true means the buyer does not own this book, so the detail
            // offers a sample.
            app.WaitUntil(() => app.ViewModel<BookDetailViewModel>()?.ShowBuyButton == true, "the book detail of a book not bought");
            app.Execute(app.ViewModel<BookDetailViewModel>().SampleEbookCommand);

            // The sample must have content and belong to the book that was opened.
            app.WaitUntil(() => app.ViewModel<SampleEBookViewModel>() is { } shown && shown.CurrentEbookSample?.SampleContents?.Count > 0 && shown.CurrentEbook?.Id == Seed.CountingStars, "the book's sample");
            var sample = app.ViewModel<SampleEBookViewModel>();
            app.Execute(sample.GoBackCommand);
            app.WaitUntil(() => app.ViewModel<SampleEBookViewModel>() == null, "the sample closes");
            // The panels' timer first ticks ten seconds after the sample opened; on a page left by
            // back it hides nothing.
            Thread.Sleep(TimeSpan.FromSeconds(11));
            // The header and footer still being open shows that the timer hid nothing after the
            // page was left.
            Assert.True(app.OnUi(() => sample.IsHeaderAndFooterOpen));
        }

        [Fact]
        public async Task AudioSamplePlaysAndStopsWhenClosed()
        {
            // OpenFromSearch searches for the title and opens the details of the book with that
            // id.
            var detail = app.OpenFromSearch<BookDetailViewModel>("Bedtime Tales", Seed.BedtimeTales);
            app.WaitUntil(() => detail.CurrentEbook != null, "the book detail");

            app.Execute(detail.SampleEbookCommand);

            app.WaitUntil(() => app.ViewModel<AudioSamplePlayerViewModel>()?.IsPlayingAudioSample == true, "the sample plays");
            // The media queued for playback must be the sample's cloud URI as the stream service
            // returns it.
            var sample = await app.Resolve<IEbookStreamService>().GetSampleForAudioBookAsync(Seed.BedtimeTales);
            Assert.Equal(sample.FileCloudUri, CrossMediaManager.Current.Queue.Current.MediaUri);
            app.Execute(app.ViewModel<AudioSamplePlayerViewModel>().GoBackCommand);
            // Going back from the sample player must stop playback.
            app.WaitUntil(() => CrossMediaManager.Current.State == MediaPlayerState.Stopped, "the sample stops");
        }
    }
}
