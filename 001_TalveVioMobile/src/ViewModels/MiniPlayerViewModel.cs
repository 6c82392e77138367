/*
 * Keeps the mini player's state, meaning which book it shows and whether it is visible, in step
 * with messages from other view models and with the media player, and reopens that book on
 * request. The constructor subscribes to MessagingCenter messages. Audio playback start and ebook
 * navigation set the current book, and ebook navigation also shows the player. Logout and book
 * completion hide the player and clear the book. Media player state changes toggle visibility only
 * while an audio book is current. OpenCurrentEBookCommand navigates to the reader or audio player
 * page by book type and passes the book as "selectedBook".
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using MediaManager;
using MediaManager.Playback;
using MediaManager.Player;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    public class MiniPlayerViewModel : ViewModelBase
    {
        #region Fields

        private readonly IAnalyticsService analyticsService;
        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private ICommand closeMiniplayerCommand;
        private BookShelfItem currentEBookInfo;
        private Boolean isActive;
        private IAsyncCommand openCurrentEBookCommand;

        #endregion

        #region Constructor

        public MiniPlayerViewModel(INavigationService navigationService, ICrashReportingService crashReportingService,
            IAnalyticsService analyticsService) : base(crashReportingService, analyticsService, navigationService)
        {
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;
            this.crashReportingService = crashReportingService;
            // This message only sets the current book and leaves IsActive unchanged, so for audio
            // books visibility comes from the media state handler below.
            MessagingCenter.Subscribe<AudioBookPlayerViewModel, BookShelfItem>(this, "AudioBookPlayStarted", (sender, arg) =>
            {
                // The property change is posted to the main thread because these properties feed
                // bound UI, and every handler here does the same.
                Device.BeginInvokeOnMainThread(() =>
                {
                    CurrentEBookInfo = arg;
                });
            });
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserLoggedOut", (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsActive = false;
                    CurrentEBookInfo = null;
                });
            });

            MessagingCenter.Subscribe<ViewModelBase>(this, "CompletedBook", (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsActive = false;
                    CurrentEBookInfo = null;
                });
            });
            MessagingCenter.Subscribe<EbookReaderViewModel, BookShelfItem>(this, "NavigatedToEBook", (sender, arg) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsActive = true;
                    CurrentEBookInfo = arg;
                });
            });
            // For audio books, media player events drive IsActive through MediaPlayerStateChanged.
            CrossMediaManager.Current.StateChanged += MediaPlayerStateChanged;
        }

        #endregion

        #region Property Getter/Setter

        /// <summary>
        /// Creates the command once and then reuses it. Closing hides the player and drops the
        /// book, so OpenCurrentEBookCommand does nothing until a message brings a new book.
        /// </summary>
        public ICommand CloseMiniPlayerCommand => closeMiniplayerCommand ??
                                                  (closeMiniplayerCommand = new Command(() =>
                                                  {
                                                      IsActive = false;
                                                      CurrentEBookInfo = null;
                                                  }));

        public BookShelfItem CurrentEBookInfo
        {
            get => currentEBookInfo;
            set => SetProperty(ref currentEBookInfo, value);
        }

        public Boolean IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value);
        }

        public IAsyncCommand OpenCurrentEBookCommand =>
            openCurrentEBookCommand ?? (openCurrentEBookCommand = new AsyncCommand(OpenCurrentActiveEbookAsync));

        #endregion

        #region Private Methods

        /// <summary>
        /// Only Stopped and Playing change visibility. Other states, such as paused or buffering,
        /// leave IsActive as it is.
        /// </summary>
        private void MediaPlayerStateChanged(object sender, StateChangedEventArgs e)
        {
            // A null current book compares unequal to Audio through the null-conditional operator,
            // so media events are ignored when there is no book or when it is not an audio book.
            if (CurrentEBookInfo?.BookType == BookType.Audio)
            {
                if (e.State == MediaPlayerState.Stopped)
                {
                    IsActive = false;
                }

                if (e.State == MediaPlayerState.Playing)
                {
                    IsActive = true;
                }
            }
        }

        private async Task OpenCurrentActiveEbookAsync()
        {
            // There is nothing to open after close, logout or completion, because each of those
            // clears CurrentEBookInfo.
            if (CurrentEBookInfo == null)
            {
                return;
            }

            var navigationParameter = new NavigationParameters
            {
                {"selectedBook", CurrentEBookInfo}
            };

            // Ebook and Magazine both open "EbookReader", but the magazine call passes true and
            // false for the two extra navigation arguments. The audio call passes false and false
            // to "AudioBookPlayer". Any other book type leads to no navigation.
            switch (CurrentEBookInfo.BookType)
            {
                case BookType.Ebook:
                    await navigationService.NavigateAsync("EbookReader", navigationParameter);
                    break;

                case BookType.Audio:
                    await navigationService.NavigateAsync("AudioBookPlayer", navigationParameter, false, false);
                    break;
                case BookType.Magazine:
                    await navigationService.NavigateAsync("EbookReader", navigationParameter, true, false);
                    break;
            }
        }

        #endregion
    }
}
