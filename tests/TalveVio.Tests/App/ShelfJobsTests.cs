/*
 * Drives the buyer's shelf from start to finish through the shared AppFixture. Each test begins
 * signed in as the buyer on My Library with three books loaded. It then opens a book in the e-book
 * reader or the audiobook player, acts through their commands, and checks the device repository,
 * the server's reading progress, the media player or the UI thread. The helpers at the end open a
 * book and wait until it shows, look up a shelf item by id, and poll the server until its progress
 * matches. Tests that go offline always restore the network in finally, so the shared fixture
 * stays online.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediaManager;
using TalveVio.DownloaderPlugin;
using TalveVio.Mobile;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Popups;
using TalveVio.Mobile.Views;
using TalveVio.Tests.Builders;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The signed-in user's shelf: downloading, reading, the reader's settings, finishing a book,
    /// listening, the mini player and rating.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class ShelfJobsTests
    {
        private readonly AppFixture app;
        /// <summary>
        /// Taken once in the constructor and used by every helper; shelf items are looked up in it
        /// by id.
        /// </summary>
        private readonly ShelfViewModel shelf;

        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts by signing in as the
        /// buyer and waiting until the shelf holds exactly three books and has stopped refreshing.
        /// </summary>
        public ShelfJobsTests(AppFixture app)
        {
            this.app = app;
            app.SignIn(Seed.BuyerEmail, Seed.BuyerPassword);
            app.ShowHome();
            shelf = app.ShowTab<ShelfViewModel>();
            app.WaitUntil(() => shelf.BooksInShelf.Count == 3 && !shelf.IsRefreshingShelf, "the buyer's shelf");
        }

        [Fact]
        public async Task SignInFromMyLibrarySortsTheServersProgressAndADownloadIntoTheLists()
        {
            var service = app.Resolve<IReadingProgressService>();
            // Two records are saved on the server before signing out: one in progress and one with
            // status Completed, so the shelf has one book to place in each list.
            Assert.True(await service.SaveProgressAsync(new ReadingProgress { BookId = Seed.HighlandRain, Chapter = "chapter-1", Position = 1, Status = "InProgress", LastSync = DateTime.UtcNow }));
            Assert.True(await service.SaveProgressAsync(new ReadingProgress { BookId = Seed.MarketDay, Chapter = "The Honey Thief", Position = 290, Status = "Completed", LastSync = DateTime.UtcNow }));

            app.SignOut();
            // Signing back in with fromMyLibrary set is the path under test: afterwards the shelf
            // must have sorted the server's progress into the in-progress and finished lists.
            app.SignIn(Seed.BuyerEmail, Seed.BuyerPassword, fromMyLibrary: true);

            Assert.Contains(app.OnUi(() => shelf.BooksInShelfInProgress.ToList()), x => x.Id == Seed.HighlandRain);
            Assert.Contains(app.OnUi(() => shelf.BooksInShelfFinished.ToList()), x => x.Id == Seed.MarketDay);
            var book = Book(Seed.MarketDay);
            // Downloading the finished book must mark its shelf item as downloaded and leave a
            // file at the cache path for its id and type.
            app.Execute(shelf.DownloadEBookCommand, book);
            app.WaitUntil(() => Book(Seed.MarketDay).IsAlreadyDownloaded, "the download");
            Assert.True(File.Exists(app.Resolve<ILocalCacheService>().GetLocalFilePathById(book.Id, book.Type)));
            // After a refresh, the downloaded book is expected in the downloaded list, while the
            // other book stays in progress.
            app.Execute(shelf.RefreshShelfCommand);
            app.WaitUntil(() => !shelf.IsRefreshingShelf, "the shelf refreshes");
            Assert.Contains(app.OnUi(() => shelf.BooksInShelfInProgress.ToList()), x => x.Id == Seed.HighlandRain);
            Assert.Contains(app.OnUi(() => shelf.BooksInShelfDownloaded.ToList()), x => x.Id == Seed.MarketDay);
        }

        [Fact]
        public void DownloadedEbookOpensAndItsProgressIsSaved()
        {
            var reader = OpenInReader(Seed.SaltRoad);
            // OpenInReader waits for loaded content, so the section read here is the one on
            // screen; its ContentId is later expected as the saved chapter.
            var section = app.OnUi(() => reader.CurrentLoadedSection);

            // A page change at position 42 must be saved twice: in the device repository and on
            // the server, with the section's ContentId as the chapter and InProgress as the
            // status.
            app.Execute(reader.HandlePageChangedCommand, new PageChange { CurrentPage = 2, TotalPages = 4, Position = 42 });

            var repository = app.Resolve<IEBookShelfRepositoryService>();
            // The call blocks on .Result inside the polled condition; WaitUntil keeps polling
            // until the saved position reads 42.
            app.WaitUntil(() => repository.GetReadingProgressForBookAsync(Seed.SaltRoad).Result?.Position == 42, "the progress saved on the device");
            var saved = ServerProgress(Seed.SaltRoad, x => x?.Position == 42, "the progress saved on the server");
            Assert.Equal((section.ContentId, "InProgress"), (saved.Chapter, saved.Status));
            app.Execute(reader.GoBackCommand);
            app.WaitUntil(() => app.ViewModel<EbookReaderViewModel>() == null, "the reader closes");
            // Going offline after the reader has closed checks that a closed reader no longer
            // updates IsOffline; the network is restored in finally so later tests stay online.
            app.OnUi(() => Connectivity.SimulateNetworkAccess(NetworkAccess.None));
            try
            {
                Assert.False(app.OnUi(() => reader.IsOffline), "a reader left by back no longer follows the network");
            }
            finally
            {
                app.OnUi(() => Connectivity.SimulateNetworkAccess(NetworkAccess.Internet));
            }
        }

        [Fact]
        public async Task DownloadedEbookWithItsChaptersInAFolderReopensAtTheSavedChapter()
        {
            app.SignIn(Seed.AuthorEmail, Seed.AuthorPassword);
            // An EPUB built by EpubBuilder is written straight to the cache path, so the book
            // exists on the device with its chapters under a folder; the file is deleted in
            // finally.
            var path = app.Resolve<ILocalCacheService>().GetLocalFilePathById(Seed.CoffeeStories, BookType.Ebook);
            EpubBuilder.Write(path);
            try
            {
                // The file is there, so Download only marks the book downloaded.
                app.Execute(shelf.DownloadEBookCommand, Book(Seed.CoffeeStories));
                // The reader saves the chapter as the content's path in the book, folder and all.
                await app.Resolve<IEBookShelfRepositoryService>().SaveProgressAsync(new ReadingProgress { BookId = Seed.CoffeeStories, Chapter = "Text/ch2.xhtml", Position = 5, Status = "InProgress" });

                var reader = OpenInReader(Seed.CoffeeStories);

                // Reopening must restore the saved chapter by its full path, folder included, and
                // show that chapter's navigation title.
                Assert.Equal(("Text/ch2.xhtml", "Chapter Two"), app.OnUi(() => (reader.CurrentLoadedContent.FilePath, reader.CurrentNavigationItem?.Title)));
                app.Execute(reader.GoBackCommand);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EbookWhoseDownloadIsClearedStreamsOnTheUiThreadWhenTheMiniPlayerResumesIt()
        {
            // The reader is opened and closed first, so the mini player has this book to resume.
            var reader = OpenInReader(Seed.SaltRoad);
            app.Execute(reader.GoBackCommand);
            app.WaitUntil(() => app.ViewModel<EbookReaderViewModel>() == null, "the reader closes");
            var download = app.Resolve<ILocalCacheService>().GetLocalFilePathById(Seed.SaltRoad, BookType.Ebook);
            // The cache is cleared through the settings command and its confirmation, and the wait
            // then confirms that the e-book file is gone.
            app.Execute(app.OpenSettings().DeleteLocalCahceCommand);
            app.Answer(AppResources.setting_cache_delete_confirm_yes);
            app.WaitUntil(() => !File.Exists(download), "the download is cleared");
            app.ShowTab<ShelfViewModel>();
            var loadsOnUi = new List<bool>();
            // For every LoadContentOnReader message, records whether it was sent on the UI thread;
            // the list itself is the subscriber and is unsubscribed once content is loaded, so
            // later tests add nothing to it.
            MessagingCenter.Subscribe<EbookReaderViewModel, EBookSectionData>(loadsOnUi, "LoadContentOnReader", (sender, data) => loadsOnUi.Add(UiThread.IsCurrent));

            app.Execute(app.ViewModel<MiniPlayerViewModel>().OpenCurrentEBookCommand);

            app.WaitUntil(() => app.ViewModel<EbookReaderViewModel>()?.CurrentLoadedContent != null, "the reader streams the book");
            MessagingCenter.Unsubscribe<EbookReaderViewModel, EBookSectionData>(loadsOnUi, "LoadContentOnReader");
            // IsDownloaded being false shows that the reader streamed the book; exactly one
            // content load is expected, and it must have run on the UI thread.
            Assert.False(app.OnUi(() => app.ViewModel<EbookReaderViewModel>().CurrentEbookViewModel.IsDownloaded));
            Assert.Equal(new[] { true }, loadsOnUi);
            app.Execute(app.ViewModel<EbookReaderViewModel>().GoBackCommand);
        }

        [Fact]
        public void ReaderFontSizeChangesTheOpenBook()
        {
            var reader = OpenInReader(Seed.SaltRoad);
            app.TapIcon("IconFontSize");
            app.WaitUntil(() => app.ViewModel<ReaderSettingViewModel>() != null, "the reader settings");
            // The expected size is read before the command runs; one increase adds 2, so for
            // example 16 becomes 18.
            var size = app.Resolve<ISettingService>().ReaderFontSize + 2;

            app.Execute(app.ViewModel<ReaderSettingViewModel>().ChangeFontSizeCommand, true);

            Assert.Equal(size, app.Resolve<ISettingService>().ReaderFontSize);
            // The reader's web view records the scripts injected into it; the test waits for the
            // exact changeFontSize call carrying the new size.
            app.WaitUntil(() => app.View<ReaderWebView>().InjectedScripts.Contains($"changeFontSize({size});"), "the page gets the new size");
            // The settings page closes first and the reader second, leaving the shelf on screen.
            app.Execute(app.ViewModel<ReaderSettingViewModel>().GoBackCommand);
            app.Execute(reader.GoBackCommand);
        }

        [Fact]
        public void EbookLeftNearItsEndIsMarkedFinished()
        {
            var reader = OpenInReader(Seed.HighlandRain);
            // ReadNearItsEnd leaves the book at roughly 97 percent, which is near the end but not
            // at it.
            ReadNearItsEnd(reader);

            app.Execute(reader.GoBackCommand);

            // Going back from a nearly finished book must ask whether it is finished; answering
            // must close the question, and the server must then report Completed.
            app.WaitUntil(() => app.ViewModel<MarkFinishedViewModel>() != null, "the question whether the book is finished");
            app.Execute(app.ViewModel<MarkFinishedViewModel>().MarkBookAsCompleteCommand);
            app.WaitUntil(() => app.ViewModel<MarkFinishedViewModel>() == null, "the question, asked once, is answered");
            ServerProgress(Seed.HighlandRain, x => x?.Status == "Completed", "the book saved as finished");
        }

        [Fact]
        public void AudiobookPlaysAtTheChosenSpeedAndResumesInTheChapterLeftAfterMyLibraryRefreshes()
        {
            // OpenPlayer returns once audio is playing; a fresh open is expected to start at the
            // first chapter.
            var player = OpenPlayer(Seed.MarketDay);
            var first = app.OnUi(() => player.Chapters.First());
            Assert.Equal(first, app.OnUi(() => player.CurrentChapter));
            // A speed passed as the string "1.5" must reach the media manager as 1.5f.
            app.Execute(player.ChangeSpeedCommand, "1.5");
            Assert.Equal(1.5f, CrossMediaManager.Current.Speed);
            app.Execute(player.GoBackCommand);
            // Going back saves the current chapter's title as the Chapter of the server's
            // progress.
            ServerProgress(Seed.MarketDay, x => x?.Chapter == first.Title, "the place saved on the server");
            player = OpenPlayer(Seed.MarketDay);
            var last = app.OnUi(() => player.Chapters.Last());
            // My Library keeps the UI thread busy a moment as it appears, as a phone drawing it does,
            // so the player's post to the server waits behind the shelf's refresh.
            var shelfView = app.View<ShelfView>();
            // Each time the shelf appears, this posts a 500 ms sleep to the main thread to keep it
            // busy; it is detached once the refresh is over.
            EventHandler drawing = (sender, e) => Device.BeginInvokeOnMainThread(() => Thread.Sleep(500));
            app.OnUi(() => shelfView.Appearing += drawing);

            // Choosing the last chapter and going back happen in one UI-thread call, so the player
            // leaves with the last chapter already current.
            app.OnUi(() =>
            {
                player.CurrentChapter = last;
                player.GoBackCommand.Execute(null);
            });

            // Waits both for the player to close and for the shelf's refresh to finish, so the
            // reopen below sees whatever the refresh left behind.
            app.WaitUntil(() => app.ViewModel<AudioBookPlayerViewModel>() == null && !shelf.IsRefreshingShelf, "My Library shows again and refreshes");
            app.OnUi(() => shelfView.Appearing -= drawing);
            player = OpenPlayer(Seed.MarketDay);
            // The reopened player must resume in the last chapter, and the server must still hold
            // that chapter's title once the player is left again.
            Assert.Equal(last.Title, app.OnUi(() => player.CurrentChapter.Title));
            app.Execute(player.GoBackCommand);
            ServerProgress(Seed.MarketDay, x => x?.Chapter == last.Title, "the place kept on the server");
        }

        [Fact]
        public void ReaderAndPlayerLeftByThePhonesBackButtonAskToMarkFinishedAndSaveThePlaceOnce()
        {
            ReadNearItsEnd(OpenInReader(Seed.HighlandRain));
            if (app.ViewModel<ReaderHelpViewModel>() != null)
            {
                // The reader's help, shown on its first open, is closed by back first.
                ActivityHost.Back();
            }

            // The phone's back button on the reader must raise the finished question, just as the
            // reader's own back command does.
            ActivityHost.Back();

            app.WaitUntil(() => app.ViewModel<MarkFinishedViewModel>() != null, "the question whether the book is finished");
            app.Execute(app.ViewModel<MarkFinishedViewModel>().MarkBookAsCompleteCommand);
            var player = OpenPlayer(Seed.MarketDay);
            var first = app.OnUi(() => player.Chapters.First());

            // Setting the chapter, pressing back and reading the player's position all happen in
            // one UI-thread call, so left is the position in whole seconds at the moment of
            // leaving.
            var left = app.OnUi(() =>
            {
                player.CurrentChapter = first;
                ActivityHost.Back();
                return (int)CrossMediaManager.Current.Position.TotalSeconds;
            });

            ServerProgress(Seed.MarketDay, x => x?.Chapter == first.Title && x.Position == left, "the place saved on leaving");
            // Waiting one second past the periodic save interval gives any timed save a chance to
            // run; the server must still hold the position saved on leaving.
            Thread.Sleep(TimeSpan.FromSeconds(GlobalSetting.Instance.AudioBookProgressSaveIntervalInSec + 1));
            Assert.Equal(left, ServerProgress(Seed.MarketDay, x => x != null, "the place").Position);
        }

        [Fact]
        public void ShelfItemDetailTakesOnlyItsOwnBooksDownloadAndStopsListeningWhenLeft()
        {
            var cache = app.Resolve<ILocalCacheService>();
            // Deleting both e-book files and refreshing makes both books downloadable again.
            File.Delete(cache.GetLocalFilePathById(Seed.SaltRoad, BookType.Ebook));
            File.Delete(cache.GetLocalFilePathById(Seed.HighlandRain, BookType.Ebook));
            app.Execute(shelf.RefreshShelfCommand);
            app.WaitUntil(() => !shelf.IsRefreshingShelf, "My Library without the files");
            app.Execute(shelf.OpenEBookDetailCommand, Book(Seed.HighlandRain));
            app.WaitUntil(() => app.ViewModel<ShelfItemDetailViewModel>()?.CurrentEbook != null && !app.ViewModel<ShelfItemDetailViewModel>().IsBusy, "the book's details");
            var detail = app.ViewModel<ShelfItemDetailViewModel>();
            // My Library is told of a finished download before the details are; held there, this
            // book's download stays unfinished on the details while another book downloads.
            var inMyLibrary = Book(Seed.HighlandRain);
            using var reached = new ManualResetEventSlim();
            using var held = new ManualResetEventSlim();
            // Blocks only the first off-UI-thread change of IsAlreadyDownloaded on this shelf
            // item: reached signals that the download has finished, and held keeps that thread
            // waiting until finally releases it. Changes on the UI thread pass through, so the UI
            // is never blocked.
            PropertyChangedEventHandler hold = (sender, e) =>
            {
                if (e.PropertyName == nameof(ShelfItemViewModel.IsAlreadyDownloaded) && !UiThread.IsCurrent)
                {
                    reached.Set();
                    held.Wait();
                }
            };
            inMyLibrary.PropertyChanged += hold;
            try
            {
                app.Execute(detail.DownloadBookCommand);
                // Waits up to twenty seconds for the detail's download to reach the held shelf
                // item; if it never does, the test fails here.
                Assert.True(reached.Wait(TimeSpan.FromSeconds(20)));
                app.Execute(shelf.DownloadEBookCommand, Book(Seed.SaltRoad));
                // The other book must finish downloading, and its task must leave the download
                // manager, while this book's download is still held.
                app.WaitUntil(() => Book(Seed.SaltRoad).IsAlreadyDownloaded && app.Resolve<IDownloadManager>().GetDownloadTaskById(Seed.SaltRoad) == null, "the other book's download");

                // The details must still show their own download as running and unfinished, and
                // the other book's download must not have raised a message popup.
                Assert.True(app.OnUi(() => detail.IsDownloading && !detail.CurrentEbook.IsAlreadyDownloaded));
                Assert.Null(app.ViewModel<MessagePopupViewModel>());
            }
            finally
            {
                // Releasing the hold lets the held download complete; removing the handler keeps
                // it from blocking downloads in later tests.
                held.Set();
                inMyLibrary.PropertyChanged -= hold;
            }
            // The details' success message appears only now, and CloseMessage expects it and
            // dismisses it.
            app.CloseMessage(AppResources.book_details_download_succeed);
            app.WaitUntil(() => detail.CurrentEbook.IsAlreadyDownloaded && !detail.IsDownloading && !shelf.IsRefreshingShelf, "the book's own download");

            app.Execute(detail.GoBackCommand);
            app.WaitUntil(() => app.ViewModel<ShelfItemDetailViewModel>() == null, "My Library shows again");
            app.OnUi(() => Connectivity.SimulateNetworkAccess(NetworkAccess.None));
            // IsOffline is read while offline, and the network is restored before the assertion,
            // so a failing assertion cannot leave the fixture offline.
            var offline = app.OnUi(() => detail.IsOffline);
            app.OnUi(() => Connectivity.SimulateNetworkAccess(NetworkAccess.Internet));
            Assert.False(offline);
        }

        [Fact]
        public void MiniPlayerResumesTheLastBookAndCloses()
        {
            var reader = OpenInReader(Seed.SaltRoad);
            app.Execute(reader.GoBackCommand);
            app.WaitUntil(() => app.ViewModel<EbookReaderViewModel>() == null, "the reader closes");
            var miniPlayer = app.ViewModel<MiniPlayerViewModel>();
            // Closing the reader must leave the mini player active with that book.
            Assert.True(app.OnUi(() => miniPlayer.IsActive));

            app.Execute(miniPlayer.OpenCurrentEBookCommand);

            // The pattern match takes the current reader and requires the same book, loaded
            // content and an idle state.
            app.WaitUntil(() => app.ViewModel<EbookReaderViewModel>() is { } again && again.CurrentEbook?.Id == Seed.SaltRoad && again.CurrentLoadedContent != null && !again.IsBusy, "the reader opens the same book");
            app.Execute(app.ViewModel<EbookReaderViewModel>().GoBackCommand);
            app.WaitUntil(() => app.ViewModel<EbookReaderViewModel>() == null, "the reader closes again");
            app.Execute(miniPlayer.CloseMiniPlayerCommand);
            Assert.False(app.OnUi(() => miniPlayer.IsActive));
        }

        [Fact]
        public async Task RatingIsSent()
        {
            app.Execute(shelf.ReviewEBookCommand, Book(Seed.HighlandRain));
            app.WaitUntil(() => app.ViewModel<RateBookViewModel>()?.CurrentEbook != null, "the rating dialog");
            var rating = app.ViewModel<RateBookViewModel>();
            // The submit command must be disabled before a rating and a comment are entered.
            Assert.False(app.OnUi(() => rating.SubmitRatingCommand.CanExecute(null)));

            app.OnUi(() =>
            {
                rating.RatingValue = 5;
                rating.ReviewComment = "Rain on every page.";
            });
            app.Execute(rating.SubmitRatingCommand);

            // The dialog closing shows the submit has finished; the rating is then read back from
            // the server through the rating service.
            app.WaitUntil(() => app.ViewModel<RateBookViewModel>() == null, "the dialog closes");
            var ratings = await app.Resolve<IBookRatingService>().GetAllRatingAsync(Seed.HighlandRain);
            Assert.Contains(ratings, x => x.Rating == 5 && x.Review == "Rain on every page.");
        }

        /// <summary>
        /// Reads the open book to its last chapter and turns to a page near its end.
        /// </summary>
        private void ReadNearItsEnd(EbookReaderViewModel reader)
        {
            // Runs the next-chapter command as many times as the book has sections, which is
            // enough to reach the last section from whichever chapter is current.
            for (var i = app.OnUi(() => reader.CurrentEbookViewModel.SectionList.Count); i > 0; i--)
            {
                app.Execute(reader.LoadNextChapterCommand);
            }
            var (start, length, total) = app.OnUi(() => (reader.CurrentLoadedSection.StartCharacterCount, reader.CurrentLoadedSection.CharacterCount, reader.CurrentEbookViewModel.TotalCharacterCount));
            // Chooses a page out of 100 in the last section so that the character offset lands at
            // 97 percent of the book: page = ceil((0.97·total − start)·100 / length). For example,
            // total 10000, start 9000 and length 1000 give ceil(700·100/1000) = 70.
            app.Execute(reader.HandlePageChangedCommand, new PageChange { CurrentPage = (int)Math.Ceiling((0.97 * total - start) * 100 / length), TotalPages = 100, Position = 7 });
            // The reported percentage must fall between 95 and 99.
            Assert.InRange(app.OnUi(() => reader.ReadingProgressPercentage), 95, 99);
        }

        private ShelfItemViewModel Book(string id)
        {
            // Shelf items are read on the UI thread; First throws if the id is not on the shelf.
            return app.OnUi(() => shelf.BooksInShelf.First(x => x.Id == id));
        }

        private AudioBookPlayerViewModel OpenPlayer(string id)
        {
            // For an audiobook the open command shows the player, and the helper returns once
            // audio is playing.
            app.Execute(shelf.OpenEBookCommand, Book(id));
            app.WaitUntil(() => app.ViewModel<AudioBookPlayerViewModel>()?.IsPlayingAudio == true, "the audiobook plays");
            return app.ViewModel<AudioBookPlayerViewModel>();
        }

        private EbookReaderViewModel OpenInReader(string id)
        {
            // For an e-book the same command shows the reader, and the helper returns once content
            // is loaded.
            app.Execute(shelf.OpenEBookCommand, Book(id));
            app.WaitUntil(() => app.ViewModel<EbookReaderViewModel>()?.CurrentLoadedContent != null, "the reader shows the book");
            return app.ViewModel<EbookReaderViewModel>();
        }

        /// <summary>
        /// The reading progress the server has for the book, once it is as expected.
        /// </summary>
        private ReadingProgress ServerProgress(string id, Func<ReadingProgress, bool> expected, string what)
        {
            var service = app.Resolve<IReadingProgressService>();
            ReadingProgress saved = null;
            // Each poll fetches all progress records from the server and keeps the single one for
            // the book, or null, so expected must handle null; SingleOrDefault throws if the
            // server holds two records for the book. The last value fetched is returned, so the
            // caller gets the record that met the condition.
            app.WaitUntil(() => expected(saved = service.FetchAllReadingProgressAsync().Result.SingleOrDefault(x => x.BookId == id)), what);
            return saved;
        }
    }
}
