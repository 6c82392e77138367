/*
 * Runs the audiobook player page on the shared MediaManager instance. OnNavigatedTo subscribes to
 * player events, and on a forward arrival with a selectedBook it loads the chapters and starts
 * playback through PlayAsync; OnNavigatedFrom unsubscribes and saves the position. Position events
 * keep CurrentChapter in step and save progress at most once per configured interval, while state
 * events drive the playing and buffering flags. Choosing a chapter, seeking and changing speed all
 * act on the player directly, and the speed is also kept in settings so the next book starts at
 * it.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using MediaManager;
using MediaManager.Player;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// Plays a shelf audiobook from its downloaded file or its stream, from where the user left
    /// off, with its chapters and narration speed, saving the position as it plays.
    /// </summary>
    public class AudioBookPlayerViewModel : ViewModelBase, INavigationAware
    {
        private readonly IAudioBookLoaderService audioBookLoaderService;
        private readonly ICrashReportingService crashReportingService;
        private readonly IEBookShelfRepositoryService ebookShelfRepoService;
        private readonly ILocalCacheService localCacheService;
        /// <summary>
        /// The player is one shared instance, so OnNavigatedFrom must remove these handlers;
        /// otherwise this view model would keep getting events after leaving the page.
        /// </summary>
        private readonly IMediaManager mediaManager = CrossMediaManager.Current;
        private readonly IReadingProgressService readingProgressService;
        private readonly ISettingService settingService;
        private ICommand changeSpeedCommand;
        private BookShelfItem currentAudioBook;
        private AudioBookChapter currentChapter;
        private bool isBufferingAudio;
        private bool isPlayingAudio;
        /// <summary>
        /// MinValue makes the first position event save at once.
        /// </summary>
        private DateTime lastSaved = DateTime.MinValue;
        private ICommand playPauseCommand;
        private ICommand seekBackwardCommand;
        private ICommand seekForwardCommand;
        private ICommand toggleChaptersCommand;
        private ICommand toggleSpeedCommand;

        public AudioBookPlayerViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            IAudioBookLoaderService audioBookLoaderService, ILocalCacheService localCacheService, IEBookShelfRepositoryService ebookShelfRepoService,
            IReadingProgressService readingProgressService, ISettingService settingService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.audioBookLoaderService = audioBookLoaderService;
            this.localCacheService = localCacheService;
            this.ebookShelfRepoService = ebookShelfRepoService;
            this.readingProgressService = readingProgressService;
            this.settingService = settingService;
        }

        public ICommand ChangeSpeedCommand => changeSpeedCommand ?? (changeSpeedCommand = new Command<string>(speed =>
        {
            // The parameter is parsed with the invariant culture, so "1.5" means one and a half in
            // any locale. The value goes to both the player and the setting, and NarrationSpeed is
            // then refreshed because it reads the setting.
            mediaManager.Speed = settingService.AudioBookNarrationSpeed = float.Parse(speed, System.Globalization.CultureInfo.InvariantCulture);
            RaisePropertyChanged(nameof(NarrationSpeed));
        }));

        public ObservableCollection<AudioBookChapter> Chapters { get; } = new ObservableCollection<AudioBookChapter>();

        public BookShelfItem CurrentAudioBook
        {
            get => currentAudioBook;
            set => SetProperty(ref currentAudioBook, value);
        }

        /// <summary>
        /// Follows the playing position; choosing another chapter plays from its start.
        /// </summary>
        public AudioBookChapter CurrentChapter
        {
            get => currentChapter;
            set
            {
                // The seek happens only when the new chapter differs from the one at the current
                // position, so echoing back or picking the chapter already playing does not jump
                // to its start.
                if (SetProperty(ref currentChapter, value) && value != null && ChapterAt(mediaManager.Position) != value)
                {
                    mediaManager.SeekTo(value.StartTime);
                }
            }
        }

        public bool IsBufferingAudio
        {
            get => isBufferingAudio;
            set => SetProperty(ref isBufferingAudio, value);
        }

        public bool IsPlayingAudio
        {
            get => isPlayingAudio;
            set => SetProperty(ref isPlayingAudio, value);
        }

        /// <summary>
        /// This reads the setting on every get, which is why the speed command raises its change.
        /// </summary>
        public float NarrationSpeed => settingService.AudioBookNarrationSpeed;

        public ICommand PlayPauseCommand => playPauseCommand ?? (playPauseCommand = new Command(async () => await mediaManager.PlayPause()));

        /// <summary>
        /// Going back 30 seconds is clamped at zero: from 0:20 it goes to 0:00, from 1:10 to 0:40.
        /// Going forward has no clamp and leaves the end to the player.
        /// </summary>
        public ICommand SeekBackwardCommand => seekBackwardCommand ??
            (seekBackwardCommand = new Command(async () => await mediaManager.SeekTo(mediaManager.Position > TimeSpan.FromSeconds(30) ? mediaManager.Position - TimeSpan.FromSeconds(30) : TimeSpan.Zero)));

        public ICommand SeekForwardCommand => seekForwardCommand ??
            (seekForwardCommand = new Command(async () => await mediaManager.SeekTo(mediaManager.Position + TimeSpan.FromSeconds(30))));

        // "true" lets the view toggle a panel by its own height, as the view also closes panels
        // by itself (Close button, the other panel opening, leaving the page).
        public ICommand ToggleChaptersCommand => toggleChaptersCommand ??
            (toggleChaptersCommand = new Command(() => MessagingCenter.Send<ViewModelBase, bool>(this, MessengerKeys.ToggleChapterDisplayPanel, true)));

        public ICommand ToggleSpeedCommand => toggleSpeedCommand ??
            (toggleSpeedCommand = new Command(() => MessagingCenter.Send<ViewModelBase, bool>(this, MessengerKeys.ToggleNarrationSpeedPanel, true)));

        public async void OnNavigatedFrom(INavigationParameters parameters)
        {
            mediaManager.StateChanged -= MediaManager_StateChanged;
            mediaManager.PositionChanged -= MediaManager_PositionChanged;
            await SaveProgressAsync();
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            mediaManager.StateChanged += MediaManager_StateChanged;
            mediaManager.PositionChanged += MediaManager_PositionChanged;
            // On a back return only the event subscriptions are renewed; the book is not loaded
            // again.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }
            var book = parameters?.GetValue<BookShelfItem>("selectedBook");
            if (book == null)
            {
                return;
            }
            CurrentAudioBook = book;
            MessagingCenter.Send(this, MessengerKeys.NavigatedToAudioBook, book);
            try
            {
                await PlayAsync(book);
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }
        }

        private AudioBookChapter ChapterAt(TimeSpan position)
        {
            // This expects chapters ordered by StartTime and picks the last one starting at or
            // before the position. Before the first start it falls back to the first chapter, and
            // with no chapters it returns null. For example, with starts at 0, 300 and 900
            // seconds, position 450 gives the second chapter.
            return Chapters.LastOrDefault(x => x.StartTime <= position) ?? Chapters.FirstOrDefault();
        }

        private void MediaManager_PositionChanged(object sender, MediaManager.Playback.PositionChangedEventArgs e)
        {
            var chapter = ChapterAt(e.Position);
            if (chapter != currentChapter)
            {
                // The field is written directly, not through the setter, so following playback
                // never triggers a seek.
                currentChapter = chapter;
                RaisePropertyChanged(nameof(CurrentChapter));
            }
            if (DateTime.UtcNow - lastSaved >= TimeSpan.FromSeconds(GlobalSetting.Instance.AudioBookProgressSaveIntervalInSec))
            {
                // This is fire and forget. SaveProgressAsync sets lastSaved before its first
                // await, so position events that arrive during a save do not start another one.
                _ = SaveProgressAsync();
            }
        }

        private void MediaManager_StateChanged(object sender, MediaManager.Playback.StateChangedEventArgs e)
        {
            IsPlayingAudio = e.State == MediaPlayerState.Playing;
            // Loading counts as buffering too.
            IsBufferingAudio = e.State == MediaPlayerState.Buffering || e.State == MediaPlayerState.Loading;
        }

        /// <summary>
        /// Chapters come from the downloaded file, else from the shelf item's chapter list; the
        /// audio from the file, else from the first stream the book has.
        /// </summary>
        private async Task PlayAsync(BookShelfItem book)
        {
            var filePath = localCacheService.GetLocalFilePathById(book.Id, book.BookType);
            // Whether the cached file exists decides both the chapter source and the audio source.
            var isDownloaded = File.Exists(filePath);
            var chapters = isDownloaded
                ? await audioBookLoaderService.GetAudioBookChaptersFromFileAsync(filePath)
                : audioBookLoaderService.GetAudioBookChaptersFromJSONString(book.ContentMetaJson);
            // The list is cleared before it is filled, and a null chapter list leaves it empty.
            Chapters.Clear();
            foreach (var chapter in chapters ?? Enumerable.Empty<AudioBookChapter>())
            {
                Chapters.Add(chapter);
            }

            var progress = await ebookShelfRepoService.GetReadingProgressForBookAsync(book.Id);
            // The stored speed is applied before playback starts.
            mediaManager.Speed = settingService.AudioBookNarrationSpeed;
            if (isDownloaded)
            {
                await mediaManager.Play(new FileInfo(filePath));
            }
            else
            {
                // HLS is preferred, then DASH, then Smooth Streaming.
                await mediaManager.Play(book.HlsStreamingUri ?? book.DashStreamingUri ?? book.SmoothStreamingUri);
            }
            // The saved position is resumed only when it is positive and the book is not marked
            // completed, so a finished book starts again from zero; the position is in whole
            // seconds.
            if (progress?.Position > 0 && progress.Status != "Completed")
            {
                await mediaManager.SeekTo(TimeSpan.FromSeconds(progress.Position));
            }
            // The chapter is set after the seek so it matches the resumed position; it is written
            // through the field so the setter does not seek.
            currentChapter = ChapterAt(mediaManager.Position);
            RaisePropertyChanged(nameof(CurrentChapter));
            MessagingCenter.Send(this, MessengerKeys.AudioBookPlayStarted, book);
        }

        /// <summary>
        /// Saved on the device first, then on the server; a book heard to its last chapter's end
        /// counts as completed.
        /// </summary>
        private async Task SaveProgressAsync()
        {
            if (CurrentAudioBook == null)
            {
                return;
            }
            lastSaved = DateTime.UtcNow;
            // The end is the last chapter's end, else the player's duration. For example, if the
            // last chapter ends at 3600 seconds and the position is 3600, the status is Completed;
            // a zero end never counts as completed.
            var end = Chapters.LastOrDefault()?.EndTime ?? mediaManager.Duration;
            var progress = new ReadingProgress
            {
                BookId = CurrentAudioBook.Id,
                Chapter = currentChapter?.Title,
                Position = (int)mediaManager.Position.TotalSeconds,
                Status = end > TimeSpan.Zero && mediaManager.Position >= end ? "Completed" : "InProgress",
                LastSync = DateTime.UtcNow
            };
            try
            {
                // The device save runs first; if it throws, the server save is skipped and the
                // error is reported.
                await ebookShelfRepoService.SaveProgressAsync(progress);
                await readingProgressService.SaveProgressAsync(progress);
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }
        }
    }
}
