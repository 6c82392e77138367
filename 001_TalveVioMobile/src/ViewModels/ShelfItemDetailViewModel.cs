/*
 * Drives the book detail screen. It loads the selected book and tracks whether its file is cached
 * locally. It lets a signed-in user download the book, open it in the reader or player, rate it
 * through a dialog, and jump to an author's profile. Arriving on the screen fills CurrentEbook,
 * the local file path, the download state and the average rating. Prism re-runs the commands'
 * can-execute checks whenever the login, offline, downloading or downloaded properties change.
 * Download-manager events and connectivity changes are subscribed in the constructor and matched
 * to this book by id, and they are removed only when the user navigates back out.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Services.Dialogs;
using Prism.Commands;
using Prism.Navigation.Xaml;
using Prism;
using Prism.Navigation;
using TalveVio.DownloaderPlugin;
using System.IO;
using Acr.UserDialogs;

namespace TalveVio.Mobile.ViewModels
{
    public class ShelfItemDetailViewModel : ViewModelBase, INavigationAware, INavigatedAware
    {
        private readonly IAnalyticsService analyticsService;
        private readonly IAuthorProfileService authorProfileService;
        private readonly IAuthenticationService authService;
        private readonly IBookRatingService bookRatingService;
        private readonly IEBookShelfRepositoryService bookShelfRepoService;
        private readonly IBookShelfService bookShelfService;
        private readonly ICrashReportingService crashReportingService;
        private readonly IDialogService dialogService;
        private readonly IDownloadManager downloadManager;
        private readonly ILocalCacheService localCacheService;
        /// <summary>
        /// Read once from settings in the constructor. OpenBookAsync fetches a book automatically
        /// only when the book's size is at or below this value.
        /// </summary>
        private readonly long MaxFileSizeToAutoDownloadInBytes;
        private readonly INavigationService navigationService;
        private readonly IRemoteFileStorageService remoteStorageService;
        private readonly ISettingService settingService;
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// The path where downloads of this book are written, set in OnNavigatedTo from the cache
        /// service. It stays null if loading the book failed.
        /// </summary>
        private string currentBookFilePath;

        private BookShelfItem currentBookInfo;
        private ShelfItemViewModel currentEbook;

        private ICommand downloadBookCommand;
        private float downloadedFraction;
        /// <summary>
        /// True while this book is downloading. It blocks the download, open and rate commands
        /// until the completion or error handler clears it.
        /// </summary>
        private bool isDownloading;

        private bool isOffline;
        /// <summary>
        /// When true, the completion handler shows no success message. OpenBookAsync sets it for
        /// its automatic fetch, and DownloadBookAsync clears it for a user-started download.
        /// </summary>
        private bool isSilentDownload;

        private bool isUserLoggedIn;
        private ICommand openAuthorProfileCommand;
        private ICommand openBookCommand;

        private ICommand rateBookCommand;
        private BookReviewViewModel rating;

        internal ShelfItemDetailViewModel(IAuthorProfileService authorProfileService,
                                          IEBookShelfRepositoryService bookShelfRepoService,
                                          IAuthenticationService authService,
                                          INavigationService navigationService,
                                          IBookShelfService bookShelfService,
                                          IUserDialogs userDialogs,
                                          IRemoteFileStorageService remoteStorageService,
                                          ILocalCacheService localCacheService,
                                          IAnalyticsService analyticsService,
                                          ICrashReportingService crashReportingService,
                                          IDialogService dialogService,
                                          ISettingService settingService,
                                          IDownloadManager downloadManager,
                                          IBookRatingService bookRatingService) :
            base(crashReportingService, analyticsService, navigationService)
        {
            this.authorProfileService = authorProfileService;
            this.bookShelfRepoService = bookShelfRepoService;
            this.authService = authService;
            this.navigationService = navigationService;
            this.bookShelfService = bookShelfService;
            this.userDialogs = userDialogs;
            this.remoteStorageService = remoteStorageService;
            this.localCacheService = localCacheService;
            this.analyticsService = analyticsService;
            this.crashReportingService = crashReportingService;
            this.settingService = settingService;
            this.downloadManager = downloadManager;
            this.bookRatingService = bookRatingService;
            this.dialogService = dialogService;

            // These subscriptions pair with the removals in OnNavigatedFrom, so forward navigation
            // to the reader or sign-in keeps the screen listening.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            MaxFileSizeToAutoDownloadInBytes = this.settingService.EBookAutoDownloadSizeLimit;

            this.downloadManager.DownloadErrorEvent += DownloadManager_DownloadErrorEvent;
            this.downloadManager.DownloadProgressEvent += FileDownloadTask_DownloadProgress;
            this.downloadManager.DownloadCompletedEvent += DownloadManager_DownloadCompletedEvent;
        }

        public ShelfItemViewModel CurrentEbook
        {
            get => currentEbook;
            set => SetProperty(ref currentEbook, value);
        }

        /// <summary>
        /// ObservesProperty makes Prism re-run CanDownloadBook when any listed property changes.
        /// The nested path CurrentEbook.IsAlreadyDownloaded is followed even after CurrentEbook is
        /// replaced.
        /// </summary>
        public ICommand DownloadBookCommand => downloadBookCommand ??
            (downloadBookCommand = new DelegateCommand(async () => await DownloadBookAsync(),
                                                       CanDownloadBook)
                                        .ObservesProperty(() => IsUserLoggedIn)
                                                    .ObservesProperty(() => IsOffline)
                                                    .ObservesProperty(() => IsDownloading)
                                                    .ObservesProperty(() => CurrentEbook.IsAlreadyDownloaded));


        public float DownloadedFraction
        {
            get => downloadedFraction;
            set => SetProperty(ref downloadedFraction, value);
        }

        public bool IsDownloading
        {
            get => isDownloading;
            set => SetProperty(ref isDownloading, value);
        }

        public bool IsOffline
        {
            get => isOffline;
            set => SetProperty(ref isOffline, value);
        }

        public bool IsSilentDownload
        {
            get => isSilentDownload;
            set => SetProperty(ref isSilentDownload, value);
        }

        public bool IsUserLoggedIn
        {
            get => isUserLoggedIn;
            set => SetProperty(ref isUserLoggedIn, value);
        }

        /// <summary>
        /// The command parameter is the tapped item, and OpenAuthorProfileAsync ignores anything
        /// that is not a PersonViewModel.
        /// </summary>
        public ICommand OpenAuthorProfileCommand => openAuthorProfileCommand ??
                                                    (openAuthorProfileCommand = new Command(async author =>
                                                    await OpenAuthorProfileAsync(author)));

        public ICommand OpenBookCommand => openBookCommand ??
            (openBookCommand = new DelegateCommand(async () => await OpenBookAsync(),
                                                   CanOpenBook)
                                        .ObservesProperty(() => IsUserLoggedIn)
                                        .ObservesProperty(() => IsOffline)
                                        .ObservesProperty(() => IsDownloading)
                                        .ObservesProperty(() => CurrentEbook.IsAlreadyDownloaded));


        /// <summary>
        /// It observes CurrentEbook itself, so rating becomes possible as soon as the book finishes
        /// loading.
        /// </summary>
        public ICommand RateBookCommand => rateBookCommand ??
            (rateBookCommand = new DelegateCommand(RateBook,
                                                   CanReviewBook)
                                        .ObservesProperty(() => IsUserLoggedIn)
                                        .ObservesProperty(() => IsDownloading)
                                        .ObservesProperty(() => CurrentEbook));


        public BookReviewViewModel Rating
        {
            get => rating;
            set => SetProperty(ref rating, value);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Going back leaves this screen for good, so it stops listening to the network and the
            // downloads.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                this.downloadManager.DownloadErrorEvent -= DownloadManager_DownloadErrorEvent;
                this.downloadManager.DownloadProgressEvent -= FileDownloadTask_DownloadProgress;
                this.downloadManager.DownloadCompletedEvent -= DownloadManager_DownloadCompletedEvent;
            }
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Back navigation means returning from a page this screen opened, so the loaded state
            // is kept and only the busy flag is reset.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                IsBusy = false;
                return;
            }

            // With no parameters there is no book id to load, so the problem is logged and the
            // screen closes.
            if (parameters is null)
            {
                await crashReportingService.TrackErrorAsync(new Exception("Parameter is null while navigating to ShelfItemDetails."));
                await navigationService.GoBackAsync();
            }
            else
            {
                IsBusy = true;

                // Only full Internet access counts as online, so limited or local-only access sets
                // IsOffline.
                IsOffline = Connectivity.NetworkAccess != NetworkAccess.Internet;

                IsUserLoggedIn = authService.CheckLoginStatus();

                var bookId = parameters?.GetValue<string>("selectedBook");

                // Loads when an id was passed, or when no book is loaded yet even if the id is
                // blank. An already set CurrentEbook is kept, and only currentBookInfo is
                // refreshed.
                if (!string.IsNullOrWhiteSpace(bookId) || CurrentEbook is null)
                {
                    try
                    {
                        currentBookInfo = await bookShelfRepoService.LoadBookInfoByIdAsync(bookId)
                                                                    .ConfigureAwait(false);
                        if (CurrentEbook is null)
                        {
                            CurrentEbook = new ShelfItemViewModel(currentBookInfo);
                        }

                        // Computed before any download starts, so DownloadBookAsync and the
                        // download tasks write to this path.
                        currentBookFilePath = localCacheService.GetLocalFilePathById(CurrentEbook.Id,
                                                                                     CurrentEbook.Type);
                    }
                    catch (Exception ex)
                    {
                        // A failed load leaves CurrentEbook possibly null, which disables the
                        // download, open and rate commands.
                        await crashReportingService.TrackErrorAsync(ex);

                    }
                }

                if (!(CurrentEbook is null))
                {
                    // This is re-checked on every forward arrival, so a file cached since the last
                    // visit shows the book as downloaded.
                    CurrentEbook.IsAlreadyDownloaded = localCacheService.CheckLocalCacheExistById(CurrentEbook.Id,
                                                                                                  CurrentEbook.Type);

                    // A task left from an earlier visit to this book keeps the screen in
                    // downloading state for any status other than Completed. The completion
                    // handler then finishes it.
                    var fileDownloadTask = downloadManager.GetDownloadTaskById(CurrentEbook.Id);
                    if (!(fileDownloadTask is null) && fileDownloadTask.Status != DownloadFileStatus.Completed)
                    {
                        IsDownloading = true;
                    }
                }

                // Null when the ratings could not be loaded, or no book was.
                Rating = CurrentEbook is null ? null : await GetReviewForBookAsync(CurrentEbook.Id).ConfigureAwait(false);

                IsBusy = false;
            }
        }

        /// <summary>
        /// For example, a signed-in user who is online, with no download running and no cached
        /// file, gets true. Losing the connection flips it to false.
        /// </summary>
        private bool CanDownloadBook()
        {
            return !(CurrentEbook is null) &&
                   !CurrentEbook.IsAlreadyDownloaded &&
                   IsUserLoggedIn &&
                   !IsDownloading &&
                   !IsOffline;
        }

        /// <summary>
        /// Login is not required. A cached book opens while offline, but an uncached one does not;
        /// for example, downloaded and offline gives true, while not downloaded and offline gives
        /// false.
        /// </summary>
        private bool CanOpenBook()
        {
            return !(CurrentEbook is null) &&
                   !IsDownloading &&
                   (CurrentEbook.IsAlreadyDownloaded || !IsOffline);
        }

        /// <summary>
        /// Rating needs a loaded book and a signed-in user, and it waits until any download
        /// finishes.
        /// </summary>
        private bool CanReviewBook()
        {
            return !(CurrentEbook is null) &&
                  !IsDownloading &&
                  IsUserLoggedIn;
        }

        /// <summary>
        /// In either branch, IsOffline ends true unless the new access is full Internet, and the
        /// change re-runs the observing commands' checks.
        /// </summary>
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (IsOffline && e.NetworkAccess == NetworkAccess.Internet)
            {
                IsOffline = e.NetworkAccess != NetworkAccess.Internet;
            }
            else
            {
                IsOffline = e.NetworkAccess != NetworkAccess.Internet;
            }
        }

        private async Task DownloadBookAsync()
        {
            if (CurrentEbook is null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(CurrentEbook.Id))
            {
                return;
            }

            // A file already at the target path means the book is cached, and marking it
            // downloaded disables this command. File.Exists returns false for a null path, so a
            // failed load falls through.
            if (File.Exists(currentBookFilePath))
            {
                CurrentEbook.IsAlreadyDownloaded = true;
                return;
            }

            if (!IsUserLoggedIn)
            {
                // Opens sign-in modally without animation, and nothing is downloaded.
                await navigationService.NavigateAsync("SignInView", null, true, false);
                return;
            }

            try
            {
                // The actual download address is resolved from BookFileUri through remote storage
                // on every attempt.
                var downloadUri = await remoteStorageService.GetEbookFileDownloadUriAsync(CurrentEbook.BookFileUri);

                // Reuses a task the manager already holds for this id instead of starting a second
                // one. In that case IsDownloading simply follows the task's status.
                var fileDownloadTask = downloadManager.GetDownloadTaskById(CurrentEbook.Id);
                if (fileDownloadTask is null)
                {
                    fileDownloadTask = downloadManager.CreateDownloadFileTask(CurrentEbook.Id,
                                                                              downloadUri,
                                                                              currentBookFilePath);

                    downloadManager.Start(fileDownloadTask, true);

                    IsDownloading = true;
                    // Not silent, so the completion handler announces the finished download.
                    IsSilentDownload = false;
                }
                else
                {
                    IsDownloading = fileDownloadTask.Status != DownloadFileStatus.Completed;
                }
            }
            catch (WebServiceAuthenticationException wsAuth)
            {
                // A rejected session is logged, and the user is sent to sign in non-modally.
                await crashReportingService.TrackErrorAsync(wsAuth);

                await navigationService.NavigateAsync("SignInView", null, false);
            }
            catch (Exception ex)
            {
                // Any other failure, including a failed address lookup, shows the download error
                // before it is logged.
                await ShowMessage(AppResources.book_details_download_error,
                                  null,
                                  AppResources.book_details_download_button,
                                  "Ok");

                await crashReportingService.TrackErrorAsync(ex);
            }
        }

        private async void DownloadManager_DownloadCompletedEvent(object sender, DownloadCompletedEventArgs e)
        {
            // Ignores completions when this screen is not tracking a download, and other books'.
            if (!IsDownloading || e.Identifier != CurrentEbook?.Id)
            {
                return;
            }

            if (!IsSilentDownload)
            {
                // The message is passed a callback that sends "RefreshShelf" through
                // MessagingCenter, so subscribed shelf screens can reload.
                await ShowDisappearingMessage(AppResources.book_details_download_succeed,
                                          3,
                                          () => MessagingCenter.Send(this as ViewModelBase,
                                                                     "RefreshShelf"),
                                          AppResources.book_details_download_button,
                                          "Ok");
            }

            // Clearing IsDownloading re-enables opening and rating, and IsAlreadyDownloaded then
            // keeps the download command disabled.
            IsDownloading = false;
            // Records the written file on the shared book info, which OpenBookAsync later passes
            // to the reader.
            CurrentEbook.BookInfo.BookFileLocalPath = currentBookFilePath;
            CurrentEbook.IsAlreadyDownloaded = true;
            CurrentEbook.IsDownloaded = true;
        }

        private async void DownloadManager_DownloadErrorEvent(object sender, DownloadErrorEventArgs e)
        {
            // Other books' downloads do not concern this screen.
            if (e.Identifier != CurrentEbook?.Id)
            {
                return;
            }

            // Clearing the flag re-enables the download command for a retry, and it also ends the
            // wait loop in OpenBookAsync.
            IsDownloading = false;

            await ShowMessage(AppResources.book_details_download_error,
                              null,
                              AppResources.book_details_download_button,
                              "Ok");

            // Logs an analytics event carrying the book id and the manager's error text.
            await analyticsService.TrackEventAsync("DownloadFailed",
                                                   new Dictionary<string, string>
                                                   {
                                                       {
                                                           "EbookId",
                                                           CurrentEbook.Id
                                                       },
                                                       {
                                                           "ErrorText",
                                                           e.ErrorText
                                                       }
                                                   });
        }

        private void FileDownloadTask_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            // With no book loaded, no progress can be shown, so the downloading state is dropped.
            if (CurrentEbook == null)
            {
                IsDownloading = false;
                return;
            }

            if (e.Identifier != CurrentEbook?.Id)
            {
                return;
            }

            // The event's Percentage is copied unchanged into DownloadedFraction.
            DownloadedFraction = e.Percentage;
        }

        /// <summary>
        /// Averages every rating returned for the book; for example, ratings 4, 5 and 3 give Rating
        /// 4 and RatingCount 3. Any exception from the service or the averaging is logged and
        /// yields null.
        /// </summary>
        private async Task<BookReviewViewModel> GetReviewForBookAsync(string id)
        {
            try
            {

                var ratings = await bookRatingService.GetAllRatingAsync(id);
                return new BookReviewViewModel
                {
                    Rating = ratings.Average(x => x.Rating),
                    RatingCount = ratings.Count()
                };

            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }

            return null;
        }

        private async Task OpenAuthorProfileAsync(object item)
        {
            // Only PersonViewModel items with a non-blank id lead anywhere, and other items return
            // silently.
            if (item is PersonViewModel selectedAuthorVM)
            {
                var authorId = selectedAuthorVM.Id;
                if (string.IsNullOrWhiteSpace(authorId))
                {
                    return;
                }

                AuthorProfile authorProfile = null;
                try
                {
                    // The loading indicator is disposed as soon as the fetch ends, before the
                    // screen navigates.
                    using (userDialogs.Loading())
                    {
                        authorProfile = await authorProfileService.GetAuthorProfileByIdAsync(authorId)
                                                                  .ConfigureAwait(false);
                    }

                    // If the service returns no profile, the tap does nothing.
                    if (authorProfile is null)
                    {
                        return;
                    }

                    var selectedAuthor = new AuthorProfileItemViewModel(authorProfile);

                    var parameters = new NavigationParameters { { "selectedAuthor", selectedAuthor } };

                    // Because of ConfigureAwait(false) above, this may resume off the main thread,
                    // so navigation is marshalled back. The "../" prefix removes this page before
                    // the profile is pushed.
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                               await navigationService.NavigateAsync("../AuthorProfile",
                                                                      parameters,
                                                                      false,
                                                                      false));
                }
                catch (WebServiceAuthenticationException wsAuth)
                {
                    await crashReportingService.TrackErrorAsync(wsAuth);

                    // The ConfigureAwait(false) above may leave this catch off the main thread too.
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                               await navigationService.NavigateAsync("SignInView", null, false));
                }
                catch (Exception ex)
                {
                    // Other errors are only logged, and the user stays on this screen.
                    await crashReportingService.TrackErrorAsync(ex);
                }
            }
        }
        private async Task OpenBookAsync()
        {
            // An automatic fetch is tried only for a non-audio book that is not cached, while
            // online. Cached books, offline books and audio books go straight to navigation below.
            if (!CurrentEbook.IsAlreadyDownloaded && !IsOffline && CurrentEbook.Type != BookType.Audio)
            {
                try
                {


                    // A book larger than the limit is not fetched. For example, with a limit of 50
                    // MB an 80 MB book skips this block, and the screen still navigates without a
                    // local file.
                    if (CurrentEbook.BookFileSize <= MaxFileSizeToAutoDownloadInBytes && CurrentEbook.Type != BookType.Audio)
                    {
                        // This path becomes the book's local path after success and the file
                        // removed after failure.
                        var filePath = localCacheService.GetLocalFilePathById(CurrentEbook.Id, CurrentEbook.Type);
                        using (userDialogs.Loading())
                        {

                            try
                            {
                                var downloadUri = await remoteStorageService.GetEbookFileDownloadUriAsync(CurrentEbook.BookFileUri);

                                var fileDownloadTask = downloadManager.GetDownloadTaskById(CurrentEbook.Id);
                                // When the manager already has a task for this id, that task is
                                // awaited instead, and IsSilentDownload keeps its previous value.
                                if (fileDownloadTask is null)
                                {

                                    fileDownloadTask = downloadManager.CreateDownloadFileTask(CurrentEbook.Id,
                                                                                              downloadUri,
                                                                                              currentBookFilePath);

                                    downloadManager.Start(fileDownloadTask, true);

                                    IsDownloading = true;
                                    // Silent, so the completion handler skips its success message
                                    // while this method reports the result itself.
                                    IsSilentDownload = true;
                                }

                                // Spins on a pool thread until the completion or error handler
                                // clears IsDownloading, or the task is paused, which raises
                                // neither.
                                await Task.Run(() =>
                                {
                                    while (IsDownloading && fileDownloadTask.Status != DownloadFileStatus.Paused)
                                    {
                                    }
                                });
                                // Statuses other than Completed and Failed leave the book's
                                // download flags unchanged.
                                if (fileDownloadTask.Status == DownloadFileStatus.Completed)
                                {
                                    CurrentEbook.BookInfo.BookFileLocalPath = filePath;
                                    CurrentEbook.IsAlreadyDownloaded = true;
                                    CurrentEbook.IsDownloaded = true;

                                    MessagingCenter.Send(this as ViewModelBase,
                                                         "RefreshShelf");
                                }
                                else if(fileDownloadTask.Status == DownloadFileStatus.Failed)
                                {
                                    // On failure the flags are cleared and any partial file is
                                    // removed. File.Delete does nothing when no file exists at the
                                    // path.
                                    CurrentEbook.IsAlreadyDownloaded = false;
                                    CurrentEbook.IsDownloaded = false;
                                    File.Delete(filePath);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors during the fetch show the download error, but navigation
                                // below still runs.
                                await ShowMessage(AppResources.book_details_download_error,
                                                  null,
                                                  AppResources.book_details_download_button,
                                                  "Ok");

                                await crashReportingService.TrackErrorAsync(ex);
                            }
                            finally
                            {
                                userDialogs.HideLoading();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    await crashReportingService.TrackErrorAsync(ex);
                }
                finally
                {
                    userDialogs.HideLoading();
                }
            }

            // Passes the shared BookInfo, including any local path set above, as "selectedBook".
            var parameters = new NavigationParameters { { "selectedBook", CurrentEbook.BookInfo } };
            switch (CurrentEbook.Type)
            {
                // Ebooks and magazines open modally in the reader, audio books are pushed
                // non-modally to the player, and any other type leads nowhere.
                case BookType.Ebook:
                    await navigationService.NavigateAsync("EbookReader", parameters, true, false);
                    break;
                case BookType.Audio:
                    await navigationService.NavigateAsync("AudioBookPlayer", parameters, false, false);
                    break;
                case BookType.Magazine:
                    await navigationService.NavigateAsync("EbookReader", parameters, true, false);
                    break;
            }
        }

        private async void RateBook()
        {

            // Only the id is passed, and the dialog loads the book details itself.
            var parameters = new DialogParameters() { { "selectedBook", CurrentEbook.Id } };

            var dialogResult = await dialogService.ShowDialogAsync("RateBookView", parameters);

            // A true "success" comes only from a submit that the rating service accepted, and only
            // then is the thank-you message shown, with a duration argument of 4.
            if (dialogResult.Parameters.ContainsKey("success") && (bool)dialogResult.Parameters["success"])
            {
                await ShowDisappearingMessage(AppResources.review_review_submitted_thankyou,
                                              4,
                                              action: null, 
                                              title: AppResources.review_title, 
                                              cancel: "Ok");
            }
        }
    }
}
