/*
 * Runs the shelf screen: it loads the user's books from the shelf service and merges stored
 * reading progress and local-cache presence into ShelfItemViewModel items. It then splits those
 * items into new, in-progress, finished and downloaded lists. Page appearance, the refresh command
 * and MessagingCenter messages (refresh, purchase, sign-in, sign-out, completed book) all lead to
 * RefreshShelfAsync, and the four category lists are only ever rebuilt from BooksInShelf by
 * RefreshShelfCategories. Downloads go through the download manager, whose collection, completion
 * and error events update item flags. Opening a book may first download it inline, then navigates
 * by book type. Connectivity events keep IsOffline current, and IsOffline gates the refresh, login
 * and open commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TalveVio.DownloaderPlugin;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using Acr.UserDialogs;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Navigation.TabbedPages;
using Prism.Services.Dialogs;
using Rg.Plugins.Popup.Events;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// Implements Prism's IPageLifecycleAware, so the page's appearing and disappearing reach
    /// OnAppearing and OnDisappearing.
    /// </summary>
    public class ShelfViewModel : ViewModelBase, IPageLifecycleAware
    {
        private readonly IAnalyticsService analyticsService;
        private readonly IAuthenticationService authService;
        private readonly ICrashReportingService crashReportingService;
        private readonly IDownloadManager downloadManager;
        private readonly IEBookShelfRepositoryService ebookShelfRepoService;
        private readonly IBookShelfService ebookShelfService;
        private readonly ILocalCacheService localCacheService;
        /// <summary>
        /// Read once in the constructor from the settings service, so a later change to the setting
        /// is not seen by this instance. OpenEBookAsync downloads a non-audio book inline only when
        /// its size is at or below this value.
        /// </summary>
        private readonly long MaxFileSizeToAutoDownloadInBytes;
        private readonly INavigationService navigationService;
        private readonly IReadingProgressService readingProgressService;
        private readonly IRemoteFileStorageService remoteStorageService;
        private readonly ISettingService settingService;
        private readonly IUserDialogs userDialogs;
        private IDialogService dialogService;
        /// <summary>
        /// Passed as the context to EnableCollectionSynchronization; ObservableCollectionCallback
        /// ignores it and locks the collection itself.
        /// </summary>
        private object booksInShelfCollectionSyncObject = new object();
        private ICommand downloadEBookCommand;
        private ICommand gotoLoginCommand;
        private ICommand gotoStoreCommand;
        private bool isOffline;
        private bool isRefreshingShelf;
        /// <summary>
        /// Backing field for IsRefreshingShelfDownloaded; the name is used as it stands.
        /// </summary>
        private bool isRefreshingShelfDonloaded;
        private bool isRefreshingShelfFinished;
        private bool isRefreshingShelfInProgress;
        private bool isRefreshingShelfNew;
        private bool isUserLoggedIn;
        private ICommand openEBookCommand;
        private ICommand openEBookDetailCommand;
        private ICommand refreshShelfCommand;
        private ICommand reviewEBookCommand;
        /// <summary>
        /// -1 means no tab has been chosen yet. OnAppearing sets 0 only while it is still -1,
        /// whereas the sign-in handler always forces 0.
        /// </summary>
        private int selectedTabIndex = -1;

        public ShelfViewModel(INavigationService navigationService,
                              IAuthenticationService authService,
                              IEBookShelfRepositoryService ebookShelfRepoService,
                              IBookShelfService ebookShelfService,
                              ISettingService settingService,
                              IUserDialogs userDialogs,
                              ILocalCacheService localCacheService,
                              IAnalyticsService analyticsService,
                              ICrashReportingService crashReportingService,
                              IRemoteFileStorageService remoteStorageService,
                              IDownloadManager downloadManager,
                              IReadingProgressService readingProgressService,
                              IDialogService dialogService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.navigationService = navigationService;
            this.authService = authService;
            this.ebookShelfRepoService = ebookShelfRepoService;
            this.ebookShelfService = ebookShelfService;
            this.settingService = settingService;
            this.userDialogs = userDialogs;
            this.localCacheService = localCacheService;
            this.analyticsService = analyticsService;
            this.crashReportingService = crashReportingService;
            this.downloadManager = downloadManager;
            this.readingProgressService = readingProgressService;
            this.remoteStorageService = remoteStorageService;
            this.dialogService = dialogService;

            // Registers BooksInShelf with Xamarin.Forms so that binding access goes through
            // ObservableCollectionCallback. This lets RefreshShelfAsync and the download handlers
            // touch the collection from threads other than the UI thread.
            BindingBase.EnableCollectionSynchronization(BooksInShelf, booksInShelfCollectionSyncObject, ObservableCollectionCallback);
            CurrentDownloads = new ObservableCollection<IFileDownloadTask>();
            // Keeps IsListEmpty current, because it is computed and has no setter of its own.
            BooksInShelf.CollectionChanged += BooksInShelf_CollectionChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            MaxFileSizeToAutoDownloadInBytes = settingService.EBookAutoDownloadSizeLimit;
            this.downloadManager.CollectionChanged += DownloadManager_CollectionChanged;
            this.downloadManager.DownloadProgressEvent += DownloadManager_OnDownloadProgress;
            this.downloadManager.DownloadCompletedEvent += DownloadManager_DownloadCompleted;
            this.downloadManager.DownloadErrorEvent += DownloadManager_OnDownloadError;

            // The three refresh triggers all call RefreshShelfAsync. It returns at once while a
            // refresh is running, so overlapping messages collapse into one fetch.
            MessagingCenter.Subscribe<ViewModelBase>(this, "RefreshShelf", async (sender) =>
            {
                await RefreshShelfAsync();
            });
            MessagingCenter.Subscribe<App>(this, "RefreshShelf", async (sender) =>
            {
                await RefreshShelfAsync();
            });
            MessagingCenter.Subscribe<BookDetailViewModel>(this, "EBookPurchased", async (sender) =>
            {
                await RefreshShelfAsync();
            });
            // On sign-in, the list is emptied and the local shelf and progress stores are reset on
            // the main thread. Server progress is fetched before the shelf, so the progress lookup
            // in RefreshShelfAsync sees fresh data. IsBusy stays true for the whole sequence,
            // which makes OnAppearing skip its own refresh.
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserLoggedIn", async (sender) =>
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    IsUserLoggedIn = this.authService.CheckLoginStatus();
                    BooksInShelf.Clear();
                    try
                    {
                        IsBusy = true;
                        await ebookShelfRepoService.ResetBookShelfAsync();
                        await ebookShelfRepoService.ResetProgressDbAsync();
                        SelectedTabIndex = 0;
                        await RefreshReadingProgressAsync();
                        await RefreshShelfAsync();
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        // A failure in any step is reported, and the remaining steps are skipped;
                        // the finally block still clears IsBusy.
                        await crashReportingService.TrackErrorAsync(ex, null).ConfigureAwait(false);
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                });
            });
            // On sign-out, local data and both stores are wiped off the main thread, since
            // ConfigureAwait(false) is used. Errors are only reported, and the visible list is
            // cleared on the main thread whether or not the wipe succeeded.
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserLoggedOut", async (sender) =>
            {
                IsUserLoggedIn = this.authService.CheckLoginStatus();
                try
                {
                    await ebookShelfRepoService.ClearAllLocalData().ConfigureAwait(false);
                    await ebookShelfRepoService.ResetBookShelfAsync().ConfigureAwait(false);
                    await ebookShelfRepoService.ResetProgressDbAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    await crashReportingService.TrackErrorAsync(ex, null).ConfigureAwait(false);
                }
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    BooksInShelf.Clear();
                });
            });
            // Refreshes after a book is finished, so its new Completed status moves it into the
            // finished list. The main-thread call is not awaited, so the handler returns before
            // the refresh ends.
            MessagingCenter.Subscribe<ViewModelBase>(this, "CompletedBook", (sender) =>
            {
                Device.InvokeOnMainThreadAsync(async () =>
                {
                    await RefreshShelfAsync();
                });
            });
        }

        /// <summary>
        /// Mirrors the download manager's tasks, kept unique by Url in
        /// DownloadManager_CollectionChanged.
        /// </summary>
        public IList<IFileDownloadTask> CurrentDownloads { get; set; }

        public ICommand DownloadEBookCommand
        {
            get
            {
                // Created once and reused. CanExecute is false for anything that is not a
                // ShelfItemViewModel and for books already on the device.
                return downloadEBookCommand ??= new Command(async(item) =>
                {
                    await DownloadEbookAsync(item);
                }, (item) =>
                {
                    return CanDownload(item);
                });
            }
        }

        public ICommand GotoLoginCommand
        {
            get
            {
                // ObservesProperty re-raises CanExecuteChanged whenever IsOffline or
                // IsUserLoggedIn change, so CanGotoLogin is re-checked on connectivity and sign-in
                // changes.
                return gotoLoginCommand ??= new DelegateCommand(async () => await GotoLoginAsync(),
                    CanGotoLogin).ObservesProperty(() => IsOffline)
                    .ObservesProperty(() => IsUserLoggedIn);
            }
        }

        public ICommand GotoStoreCommand
        {
            get
            {
                return gotoStoreCommand ??= new Command(() =>
                    {
                        GotoStore();
                    });
            }
        }

        /// <summary>
        /// True only when nothing is loading and the master list is empty. For example, IsBusy
        /// false with 0 books gives true, and IsBusy true with 0 books gives false.
        /// </summary>
        public bool IsListEmpty => !IsBusy && BooksInShelf.Count == 0;

        public bool IsOffline
        {
            get
            {
                return isOffline;
            }
            set
            {
                SetProperty(ref isOffline, value);
            }
        }

        public bool IsRefreshingShelf
        {
            get
            {
                return isRefreshingShelf;
            }
            set
            {
                SetProperty(ref isRefreshingShelf, value);
            }
        }

        /// <summary>
        /// RefreshShelfAsync sets all four of these to false in its finally block. The code in this
        /// class only clears them.
        /// </summary>
        public bool IsRefreshingShelfDownloaded { get => isRefreshingShelfDonloaded; set => SetProperty(ref isRefreshingShelfDonloaded, value); }
        public bool IsRefreshingShelfFinished { get => isRefreshingShelfFinished; set => SetProperty(ref isRefreshingShelfFinished, value); }
        public bool IsRefreshingShelfInProgress { get => isRefreshingShelfInProgress; set => SetProperty(ref isRefreshingShelfInProgress, value); }
        public bool IsRefreshingShelfNew { get => isRefreshingShelfNew; set => SetProperty(ref isRefreshingShelfNew, value); }

        public bool IsUserLoggedIn
        {
            get
            {
                return isUserLoggedIn;
            }
            set
            {
                SetProperty(ref isUserLoggedIn, value);
            }
        }

        public ICommand OpenEBookCommand
        {
            get
            {
                return openEBookCommand ??= new Command(async (item) =>
                {
                    await OpenEBookAsync(item);
                }, (item) =>
                {
                    return CanOpenEbook(item);
                });
            }
        }

        public ICommand OpenEBookDetailCommand
        {
            get
            {
                return openEBookDetailCommand ??= new Command(async (item) =>
                {
                    await OpenEBookDetailAsync(item);
                });
            }
        }

        public ICommand RefreshShelfCommand
        {
            get
            {
                // Disabled while offline; ObservesProperty re-evaluates that whenever IsOffline
                // changes.
                return refreshShelfCommand ??= new DelegateCommand(async () =>
                {
                    await RefreshShelfAsync();
                }, () =>
                {
                    return !IsOffline;
                }).ObservesProperty(() => IsOffline);
            }
        }

        public ICommand ReviewEBookCommand
        {
            get
            {
                return reviewEBookCommand ??= new Command(async (item) =>
                {
                    await OpenReviewDialogAsync(item);
                }, (item) =>
                {
                    return CanReviewEbook(item);
                });
            }
        }

        public int SelectedTabIndex { get => selectedTabIndex; set => SetProperty(ref selectedTabIndex, value); }

        /// <summary>
        /// The master list. The four range collections below are derived from it by
        /// RefreshShelfCategories using ReplaceRange, which swaps each list's contents in one call.
        /// </summary>
        public ObservableCollection<ShelfItemViewModel> BooksInShelf { get; set; } = new ObservableCollection<ShelfItemViewModel>();
        public ObservableRangeCollection<ShelfItemViewModel> BooksInShelfDownloaded { get; set; } = new ObservableRangeCollection<ShelfItemViewModel>();
        public ObservableRangeCollection<ShelfItemViewModel> BooksInShelfFinished { get; set; } = new ObservableRangeCollection<ShelfItemViewModel>();
        public ObservableRangeCollection<ShelfItemViewModel> BooksInShelfInProgress { get; set; } = new ObservableRangeCollection<ShelfItemViewModel>();
        public ObservableRangeCollection<ShelfItemViewModel> BooksInShelfNew { get; set; } = new ObservableRangeCollection<ShelfItemViewModel>();

        public void DownloadManager_OnDownloadProgress(object sender, DownloadProgressEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the main thread and re-reads connectivity and login status directly instead of
        /// relying on the events that normally update them.
        /// </summary>
        public async void OnAppearing()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                IsOffline = Connectivity.NetworkAccess != NetworkAccess.Internet;
                IsUserLoggedIn = authService.CheckLoginStatus();

                // While the sign-in handler resets the stores and fetches the progress (it holds
                // IsBusy), its own refresh builds the lists.
                if (IsUserLoggedIn && !IsBusy)
                {
                    await RefreshShelfAsync();
                    // Only the first appearance picks a tab; later appearances keep whatever tab
                    // the user chose.
                    if (SelectedTabIndex == -1)
                    {
                        SelectedTabIndex = 0;
                    }
                }
            });
        }

        public void OnDisappearing()
        {
        }

        private void BooksInShelf_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(IsListEmpty));
        }

        private bool CanDownload(object item)
        {
            // Non-shelf items and books already on the device cannot be downloaded.
            return item is ShelfItemViewModel itemVm && !itemVm.IsAlreadyDownloaded;
        }

        private bool CanGotoLogin()
        {
            return !IsUserLoggedIn && !IsOffline;
        }

        private bool CanOpenEbook(object item)
        {
            // A book on the device opens offline; any other book needs a connection. For example,
            // offline and not downloaded gives false.
            return item is ShelfItemViewModel itemVm && (itemVm.IsAlreadyDownloaded || !IsOffline);
        }

        private bool CanReviewEbook(object item)
        {
            // False only when the book is downloading and the device is offline; every other
            // combination allows a review.
            return item is ShelfItemViewModel vmItem && (!vmItem.IsDownloading || !IsOffline);
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsOffline = e.NetworkAccess != NetworkAccess.Internet;
        }

        /// <summary>
        /// Walks a chain of guards before downloading. If the file is already in the local cache,
        /// the book is just marked downloaded. A signed-out user is sent to the sign-in page. An
        /// existing manager task for the same id is reused rather than duplicated.
        /// </summary>
        private async Task DownloadEbookAsync(object selectedListItem)
        {
            ShelfItemViewModel selectedEbook = null;
            if (selectedListItem is ShelfItemViewModel itemVm)
            {
                selectedEbook = itemVm;
            }
            if (selectedEbook == null)
            {
                return;
            }
            if (selectedEbook.IsDownloading)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(selectedEbook.Id))
            {
                return;
            }
            // The cache path depends on both id and type, so the same id with a different type
            // maps to a different file.
            var destinationFilePath = localCacheService.GetLocalFilePathById(selectedEbook.Id, selectedEbook.Type);
            if (File.Exists(destinationFilePath))
            {
                selectedEbook.IsAlreadyDownloaded = true;
                return;
            }
            if (!IsUserLoggedIn)
            {
                await navigationService.NavigateAsync("SignInView", null, useModalNavigation: false, animated: false);
                return;
            }
            if (!string.IsNullOrWhiteSpace(selectedEbook.Id))
            {
                var dlTask = downloadManager.GetDownloadTaskById(selectedEbook.Id);
                string downloadUri = null;
                try
                {
                    // The download URI is requested only when a new task is needed. If that
                    // request fails, downloadUri stays null in the error report.
                    if (dlTask == null)
                    {
                        downloadUri = await remoteStorageService.GetEbookFileDownloadUriAsync(selectedEbook.BookFileUri);
                        dlTask = downloadManager.CreateDownloadFileTask(selectedEbook.Id, downloadUri, destinationFilePath);
                        downloadManager.Start(dlTask, startNow: true);
                        selectedEbook.IsDownloading = true;
                    }
                    else
                    {
                        // A reused task marks the book as downloading only if it is Running or
                        // Paused; a task in any other status leaves the flag false.
                        selectedEbook.IsDownloading = dlTask.Status == DownloadFileStatus.Running || dlTask.Status == DownloadFileStatus.Paused;
                    }
                }
                catch (Exception ex)
                {
                    await ShowMessage(AppResources.book_details_download_error, null, "TalveVio", "Ok");
                    await crashReportingService.TrackErrorAsync(ex, new Dictionary<string, string>() { { "downloadUri", downloadUri }, { "bookId", selectedEbook.Id } });
                }
            }
        }

        /// <summary>
        /// New tasks are added to CurrentDownloads unless one with the same Url is already there,
        /// and matching shelf books are flagged as downloading. For removals, presence is checked
        /// by Url, and then the task object itself is passed to Remove.
        /// </summary>
        private void DownloadManager_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is IFileDownloadTask task && !CurrentDownloads.Any(x => x.Url == task.Url))
                    {
                        foreach (var ebookVm in BooksInShelf.Where(x => task.Identifier == x.Id))
                        {
                            ebookVm.IsDownloading = true;
                        }
                        CurrentDownloads.Add(task);
                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems)
                {
                    if (item is IFileDownloadTask task && CurrentDownloads.Any(x => x.Url == task.Url))
                    {
                        CurrentDownloads.Remove(task);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first shelf book with the finished id is updated. The category lists are then
        /// rebuilt so the book shows up in the downloaded list.
        /// </summary>
        private void DownloadManager_DownloadCompleted(object sender, DownloadCompletedEventArgs e)
        {
            var ebookVm = BooksInShelf.FirstOrDefault(x => x.Id == e.Identifier);
            if (ebookVm != null)
            {
                ebookVm.IsAlreadyDownloaded = true;
                ebookVm.IsDownloading = false;
                RefreshShelfCategories();
            }
        }

        /// <summary>
        /// Clears both download flags and shows an alert with the book title; the alert's task is
        /// not awaited.
        /// </summary>
        private void DownloadManager_OnDownloadError(object sender, DownloadErrorEventArgs args)
        {
            var ebookVm = BooksInShelf.FirstOrDefault(x => x.Id == args.Identifier);
            if (ebookVm != null)
            {
                ebookVm.IsDownloading = false;
                ebookVm.IsDownloaded = false;
                userDialogs.AlertAsync(string.Format(AppResources.shelf_dowload_failed, ebookVm.Title), null, null);
            }
        }

        /// <summary>
        /// The IsBusy guard stops repeated taps from stacking sign-in pages. Because the sign-in
        /// handler also holds IsBusy, an authentication failure raised during that handler skips
        /// this navigation.
        /// </summary>
        private async Task GotoLoginAsync()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            await navigationService.NavigateAsync("SignInView", null, useModalNavigation: false);
            IsBusy = false;
        }

        /// <summary>
        /// Switches to the tab named "StoreTab" through Prism's tabbed-page navigation extension.
        /// </summary>
        private async void GotoStore()
        {
            await navigationService.SelectTabAsync("StoreTab");
        }

        /// <summary>
        /// Runs each collection access while holding a lock on the collection instance. The context
        /// and writeAccess arguments are not used.
        /// </summary>
        private void ObservableCollectionCallback(IEnumerable collection, object context, Action accessMethod, bool writeAccess)
        {
            lock (collection)
            {
                accessMethod?.Invoke();
            }
        }

        /// <summary>
        /// Makes sure the file is present before navigating to the reader or player. When a small
        /// non-audio book is missing, it downloads the file inline under a loading dialog and waits
        /// for the task to settle. If the device is offline and the book is missing, it returns
        /// without navigating.
        /// </summary>
        private async Task OpenEBookAsync(object item)
        {
            ShelfItemViewModel selectedEbook = null;
            if (item is ShelfItemViewModel itemVm)
            {
                selectedEbook = itemVm;
            }
            if (selectedEbook == null)
            {
                return;
            }

            if (!selectedEbook.IsAlreadyDownloaded)
            {
                if (!IsOffline)
                {
                    // The inline download happens only for non-audio books within the size limit.
                    // For example, with a limit of 20,000,000 bytes, a 15,000,000-byte ebook
                    // downloads first, while a larger book or an audio book skips the download and
                    // navigates without setting BookFileLocalPath here.
                    if (selectedEbook.BookFileSize <= MaxFileSizeToAutoDownloadInBytes &&
                        selectedEbook.Type != BookType.Audio)
                    {
                        var filePath = localCacheService.GetLocalFilePathById(selectedEbook.Id, selectedEbook.Type);
                        var success = false;
                        // The loading dialog stays up until the using block is left, which
                        // includes both waits below.
                        using (userDialogs.Loading())
                        {
                            string downloadUri = null;
                            try
                            {
                                var task = downloadManager.GetDownloadTaskById(selectedEbook.Id);
                                if (task == null)
                                {
                                    downloadUri = await remoteStorageService.GetEbookFileDownloadUriAsync(selectedEbook.BookFileUri);
                                    task = downloadManager.CreateDownloadFileTask(selectedEbook.Id, downloadUri, filePath);
                                    // A null task leaves success false, so the file path is
                                    // deleted below.
                                    if (task != null)
                                    {
                                        downloadManager.Start(task, startNow: true);
                                    }
                                }
                                else
                                {
                                    // A paused task raises neither completion nor error, so the
                                    // wait ends with it too.
                                    await Task.Run(() =>
                                    {
                                        while (selectedEbook.IsDownloading && task.Status != DownloadFileStatus.Paused)
                                        {
                                        }
                                    });
                                }
                                if (task != null)
                                {
                                    // Polls on a worker thread until the task leaves the Queued,
                                    // Running and Pending states.
                                    await Task.Run(() =>
                                    {
                                        while (task?.Status == DownloadFileStatus.Queued ||
                                                        task?.Status == DownloadFileStatus.Running ||
                                                        task?.Status == DownloadFileStatus.Pending)
                                        {
                                        }
                                    });
                                }
                                else
                                {
                                    success = false;
                                }
                                // Completed is the only status that counts as success. Canceled
                                // deletes the partial file straight away, and any other status
                                // leaves success false.
                                if (task?.Status == DownloadFileStatus.Completed)
                                {
                                    success = true;
                                }
                                else if (task?.Status == DownloadFileStatus.Canceled)
                                {
                                    success = false;
                                    File.Delete(filePath);
                                }
                            }
                            catch (Exception ex)
                            {
                                await ShowMessage(AppResources.book_details_download_error, null, "TalveVio", "Ok");
                                await crashReportingService.TrackErrorAsync(ex, new Dictionary<string, string>() { { "downloadUri", downloadUri }, { "bookId", selectedEbook.Id } });
                            }
                        }

                        // On success, the local path and both downloaded flags are recorded;
                        // otherwise the file is removed. File.Delete does not throw when the file
                        // is missing.
                        if (success)
                        {
                            selectedEbook.BookInfo.BookFileLocalPath = filePath;
                            selectedEbook.IsAlreadyDownloaded = true;
                            selectedEbook.IsDownloaded = true;
                        }
                        else
                        {
                            File.Delete(filePath);
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                // An already-downloaded book gets its path recomputed from the cache service,
                // since the item may not carry it yet.
                var filePath = localCacheService.GetLocalFilePathById(selectedEbook.Id, selectedEbook.Type);
                selectedEbook.BookInfo.BookFileLocalPath = filePath;
            }

            var navigationParams = new NavigationParameters
            {
                { "selectedBook", selectedEbook.BookInfo }
            };
            // Ebooks and magazines open the reader modally, and audio books open the player in the
            // navigation stack. Any other type does nothing.
            switch (selectedEbook.Type)
            {
                case BookType.Ebook:
                    await navigationService.NavigateAsync("EbookReader", navigationParams, useModalNavigation: true, animated: false);
                    break;
                case BookType.Audio:
                    await navigationService.NavigateAsync("AudioBookPlayer", navigationParams, useModalNavigation: false, animated: false);
                    break;
                case BookType.Magazine:
                    await navigationService.NavigateAsync("EbookReader", navigationParams, useModalNavigation: true, animated: false);
                    break;

                default:
                    break;
            }
        }

        private async Task OpenEBookDetailAsync(object item)
        {
            if (item is ShelfItemViewModel vmItem)
            {
                // The detail page receives only the book id, not the BookInfo object that the
                // reader gets.
                var navigationParams = new NavigationParameters
                {
                    { "selectedBook", vmItem.Id }
                };
                await navigationService.NavigateAsync("ShelfDetail", navigationParams);
            }
        }

        private async Task OpenReviewDialogAsync(object item)
        {
            if (!(item is ShelfItemViewModel itemVm))
            {
                return;
            }

            var parameters = new DialogParameters
            {
                { "selectedBook", itemVm.Id }
            };
            // The thank-you message is shown only when the dialog returns a "success" entry that
            // is true. The entry is cast directly to bool.
            var result = await dialogService.ShowDialogAsync("RateBookView", parameters);
            if (result.Parameters.ContainsKey("success") &&
                (bool)result.Parameters["success"])
            {
                await ShowDisappearingMessage(AppResources.review_review_submitted_thankyou, 4, null, AppResources.review_title, "Ok");
            }
        }

        /// <summary>
        /// Copies every reading-progress record from the server into the local store. Only
        /// authentication failures are handled here, by signing out and opening sign-in. Other
        /// exceptions reach the caller, which for the sign-in handler is its catch block.
        /// </summary>
        private async Task RefreshReadingProgressAsync()
        {
            if (IsOffline)
            {
                return;
            }
            try
            {
                var readingSessionList = await readingProgressService.FetchAllReadingProgressAsync().ConfigureAwait(false);
                await ebookShelfRepoService.SaveAllProgressAsync(readingSessionList).ConfigureAwait(false);
            }
            catch (WebServiceAuthenticationException ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    IsUserLoggedIn = false;
                    await GotoLoginAsync();
                });
            }
        }

        private async Task RefreshShelfAsync()
        {
            // Acts as the reentrancy guard: a second call while one is running returns without
            // fetching.
            if (IsRefreshingShelf)
            {
                return;
            }
            if (IsOffline)
            {
                IsRefreshingShelf = false;
                return;
            }
            try
            {
                IsRefreshingShelf = true;
                // The shelf comes from the service, and the progress comes from the local store
                // that RefreshReadingProgressAsync fills. A null or empty shelf leaves
                // BooksInShelf unchanged.
                var ebookInfoList = await ebookShelfService.GetBookShelfAsync().ConfigureAwait(false);
                var readingProgressList = await ebookShelfRepoService.GetAllReadingProgressForUserAsync().ConfigureAwait(false);
                if (ebookInfoList != null && ebookInfoList.Any())
                {
                    await ebookShelfRepoService.SaveAllEbookInfoAsync(ebookInfoList).ConfigureAwait(false);
                    // Each item takes the first progress entry whose BookId equals the book id. A
                    // book with no entry gets null Progress and therefore lands in the new list.
                    var bookShlefItemViewModels = ebookInfoList
                        .Select(x =>
                        {
                            return new ShelfItemViewModel(x)
                            {
                                Progress = readingProgressList?.FirstOrDefault(y => y.BookId.Equals(x.Id)),
                                IsAlreadyDownloaded = localCacheService.CheckLocalCacheExistById(x.Id, x.BookType)
                            };
                        })
                        ?.ToList();
                    // The list is replaced and the categories are rebuilt inside one main-thread
                    // call, so the derived lists always match the new contents.
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        BooksInShelf.Clear();
                        foreach (var item in bookShlefItemViewModels)
                        {
                            BooksInShelf.Add(item);
                        }
                        RefreshShelfCategories();
                    });
                }
            }
            catch (WebServiceAuthenticationException ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    IsUserLoggedIn = false;
                    await GotoLoginAsync();
                });
                return;
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
                userDialogs.Toast(AppResources.shelf_refresh_failed);
            }
            finally
            {
                IsRefreshingShelf = false;
                IsRefreshingShelfDownloaded = false;
                IsRefreshingShelfFinished = false;
                IsRefreshingShelfInProgress = false;
                IsRefreshingShelfNew = false;
            }
        }

        /// <summary>
        /// Rebuilds the four lists from BooksInShelf, each ordered by newest CreatedDate first. New
        /// holds books with no progress, ebooks with a blank Chapter, and audio books whose
        /// Position is not above 0. In progress holds any progress whose Status is null or not
        /// "Completed". Finished holds "Completed" books. Downloaded holds books on the device. The
        /// lists can overlap: a downloaded ebook with null Status and a blank Chapter appears in
        /// the new, in-progress and downloaded lists.
        /// </summary>
        private void RefreshShelfCategories()
        {
            BooksInShelfNew.ReplaceRange(BooksInShelf.Where(x => x.Progress == null ||
                                                                 x.Progress != null && ((x.Type == BookType.Ebook && string.IsNullOrWhiteSpace(x.Progress.Chapter)) ||
                                                                                        (x.Type == BookType.Audio && !(x.Progress.Position > 0)))).OrderByDescending(x => x.CreatedDate));
            BooksInShelfInProgress.ReplaceRange(BooksInShelf.Where(x => (x.Progress != null && x.Progress.Status != null && !x.Progress.Status.Equals("Completed")) ||
                                                                        (x.Progress != null && x.Progress.Status == null)).OrderByDescending(x => x.CreatedDate));
            BooksInShelfFinished.ReplaceRange(BooksInShelf.Where(x => x.Progress != null && x.Progress.Status != null && x.Progress.Status.Equals("Completed")).OrderByDescending(x => x.CreatedDate));
            BooksInShelfDownloaded.ReplaceRange(BooksInShelf.Where(x => x.IsAlreadyDownloaded).OrderByDescending(x => x.CreatedDate));
        }
    }
}
