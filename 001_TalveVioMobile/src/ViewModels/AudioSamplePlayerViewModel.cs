/*
 * Fetches the address of an audiobook sample and plays it through the shared media manager. The
 * page binds to two flags that copy the player's state. Arriving subscribes to the player's state
 * events and starts the sample. Leaving, or the popup disappearing, unsubscribes and stops the
 * player. isSampleLoaded separates the first play, which fetches the sample, from later taps,
 * which only pause or resume. It is cleared on leaving, so the next arrival fetches the sample
 * again.
 */
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using MediaManager;
using MediaManager.Player;
using Prism.AppModel;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// Plays the sample of a store audiobook ("selectedBook") as soon as it opens; the play
    /// button pauses and resumes it, and closing stops it.
    /// </summary>
    public class AudioSamplePlayerViewModel : ViewModelBase, INavigationAware, IPageLifecycleAware
    {
        private readonly ICrashReportingService crashReportingService;
        private readonly IEbookStreamService ebookStreamService;
        /// <summary>
        /// The shared cross-platform player, so Stop here stops whatever it is playing. The
        /// StateChanged handler must be removed on leaving, or it keeps updating this view model's
        /// flags.
        /// </summary>
        private readonly IMediaManager mediaManager = CrossMediaManager.Current;
        private BookStoreItemViewModel currentAudiobook;
        private bool isBufferingAudioSample;
        private bool isPlayingAudioSample;
        /// <summary>
        /// True from the moment a sample address is handed to the player until leaving. While true,
        /// the play button only toggles pause instead of fetching again.
        /// </summary>
        private bool isSampleLoaded;
        private ICommand playAudioBookCommand;

        public AudioSamplePlayerViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            IEbookStreamService ebookStreamService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.ebookStreamService = ebookStreamService;
        }

        public BookStoreItemViewModel CurrentAudiobook
        {
            get => currentAudiobook;
            set => SetProperty(ref currentAudiobook, value);
        }

        public bool IsBufferingAudioSample
        {
            get => isBufferingAudioSample;
            set => SetProperty(ref isBufferingAudioSample, value);
        }

        public bool IsPlayingAudioSample
        {
            get => isPlayingAudioSample;
            set => SetProperty(ref isPlayingAudioSample, value);
        }

        /// <summary>
        /// The command is created once, on first read, and then reused.
        /// </summary>
        public ICommand PlayAudioBookCommand => playAudioBookCommand ?? (playAudioBookCommand = new Command(async () => await PlayPauseAsync()));

        public void OnAppearing()
        {
        }

        /// <summary>
        /// The back button and a tap outside close the popup without navigating.
        /// </summary>
        public void OnDisappearing()
        {
            // Calls the leaving path with no parameters, so the handler is removed and playback
            // stops. If OnNavigatedFrom also runs, the second call finds isSampleLoaded false and
            // only removes a handler that is already gone, which does nothing.
            OnNavigatedFrom(null);
        }

        public async void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The handler is removed before Stop, so the stop's own state changes never reach
            // ShowPlayerState.
            mediaManager.StateChanged -= MediaManager_StateChanged;
            if (isSampleLoaded)
            {
                // The flags are cleared before awaiting Stop. The page shows "not playing" at
                // once, and a tap during the stop finds no sample loaded.
                isSampleLoaded = false;
                IsPlayingAudioSample = false;
                IsBufferingAudioSample = false;
                await mediaManager.Stop();
            }
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            mediaManager.StateChanged += MediaManager_StateChanged;
            // A back arrival keeps the book already set and does not start the sample. Leaving had
            // stopped it, so a tap on play then fetches it anew.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }

            // A missing parameter leaves the book null, and PlayPauseAsync then does nothing.
            CurrentAudiobook = parameters?.GetValue<BookStoreItemViewModel>("selectedBook");
            await PlayPauseAsync();
        }

        private void MediaManager_StateChanged(object sender, MediaManager.Playback.StateChangedEventArgs e)
        {
            ShowPlayerState(e.State);
        }

        /// <summary>
        /// The sample is fetched and started the first time; after that the player only pauses
        /// and resumes.
        /// </summary>
        private async Task PlayPauseAsync()
        {
            // The buffering flag is also true while the player reports Buffering or Loading. Taps
            // in those states, or during a fetch, are ignored, so two fetches can't overlap.
            if (CurrentAudiobook == null || IsBufferingAudioSample)
            {
                return;
            }

            if (isSampleLoaded)
            {
                await mediaManager.PlayPause();
                return;
            }

            try
            {
                IsBufferingAudioSample = true;
                var sample = await ebookStreamService.GetSampleForAudioBookAsync(CurrentAudiobook.Id);
                // Takes the first non-null address in this order: cloud file, HLS, DASH, Smooth.
                // An empty cloud address stops the chain here and then fails the blank check
                // below.
                var uri = sample?.FileCloudUri ?? sample?.HlsStreamingUri ?? sample?.DashStreamingUri ?? sample?.SmoothStreamingUri;
                if (string.IsNullOrWhiteSpace(uri))
                {
                    IsBufferingAudioSample = false;
                    await ShowMessage(AppResources.book_deatil_audio_sample_play_failed);
                    return;
                }

                // Set before Play so that the catch below resets it if Play throws.
                isSampleLoaded = true;
                await mediaManager.Play(uri);
                // Reads the state once after Play returns, so the flags match it even if no state
                // event follows. This is where the buffering flag set above is cleared when the
                // player is already Playing.
                ShowPlayerState(mediaManager.State);
            }
            catch (Exception ex)
            {
                isSampleLoaded = false;
                IsBufferingAudioSample = false;
                await crashReportingService.TrackErrorAsync(ex);
                await ShowMessage(AppResources.book_deatil_audio_sample_play_failed);
            }
        }

        private void ShowPlayerState(MediaPlayerState state)
        {
            // Any state other than Playing clears the playing flag, and any state other than
            // Buffering or Loading clears the buffering flag. For example, Paused sets both flags
            // to false.
            IsPlayingAudioSample = state == MediaPlayerState.Playing;
            IsBufferingAudioSample = state == MediaPlayerState.Buffering || state == MediaPlayerState.Loading;
        }
    }
}
