/*
 * Backs the store screen: paged lists of all books, audio books, e-books, free books and authors
 * fetched from remote services, plus a category list, search entry and navigation to detail pages.
 * Setting SelectedTabIndex loads a tab's first page when that tab's page counter is still 0, and
 * each load-more command appends the next page to its own observable collection on the main
 * thread. Each loader has its own IsLoading flag and page counter but also raises the shared
 * IsBusy, which InitSearchCategories and OpenAuthorProfileAsync check before running. OnAppearing
 * does a one-time setup, and connectivity events and MessagingCenter messages keep login state,
 * offline state and the selected tab current.
 */
using Acr.UserDialogs;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// Implements Prism's IPageLifecycleAware so the page calls OnAppearing and OnDisappearing; all
    /// list contents and page counters live in this instance and stay across tab switches.
    /// </summary>
    public class BookStoreViewModel : ViewModelBase, Prism.AppModel.IPageLifecycleAware
    {
        public bool IsFreeTabFirstTime = true;

        private readonly IAnalyticsService analyticsService;
        private readonly IAuthorProfileService authorProfileService;
        private readonly IAuthenticationService authService;
        private readonly IEBookShelfRepositoryService bookShelfRepoService;
        private readonly IBookStoreService bookStoreService;

        /// <summary>
        /// One lock object per collection, each passed as the context when its collection is
        /// registered for cross-thread synchronization in the constructor.
        /// </summary>
        private readonly object audioBooksInStoreCollectionSyncObject = new object();

        private readonly object authorInStoreCollectionSyncObject = new object();
        /// <summary>
        /// Authors per request: 15 on a phone, 28 on any other idiom, fixed when the instance is
        /// created.
        /// </summary>
        private readonly uint AuthorsPageSize = (uint)((Device.Idiom == TargetIdiom.Phone) ? 15 : 28);
        private readonly object bookCategoryCollectionSyncObject = new object();
        private readonly object booksInStoreCollectionSyncObject = new object();
        /// <summary>
        /// Page size shared by the four book lists, with the same phone/other split as
        /// AuthorsPageSize.
        /// </summary>
        private readonly uint BookStorePageSize = (uint)((Device.Idiom == TargetIdiom.Phone) ? 15 : 28);
        private readonly ICrashReportingService crashReportingService;
        private readonly IDialogService dialogService;
        private readonly object eBooksInStoreCollectionSyncObject = new object();
        private readonly object freeBooksInStoreCollectionSyncObject = new object();
        private readonly INavigationService navigationService;
        private readonly ISearchService searchService;
        private readonly ISettingService settingService;
        private readonly IUserDialogs userDialogs;
        private Command activateSearchCommand;
        /// <summary>
        /// Each counter holds the last page asked for and kept for its list; 0 means nothing has
        /// loaded yet, which is the condition OnSelectedTabChanged tests before loading.
        /// </summary>
        private uint AuthorsCurrentPage;
        private uint BookStoreAllBooksCurrentPage;
        private uint BookStoreAudioBooksCurrentPage;
        private uint BookStoreEBooksCurrentPage;
        private uint BookStoreFreeBooksCurrentPage;
        private ICommand filterAudioBooksCommand;

        private bool isLoadingAllBooks;

        private bool isLoadingAudioBooks;

        private bool isLoadingAuthors;

        private bool isLoadingEBooks;

        private bool isLoadingFreeBooks;

        private bool isOffline;

        /// <summary>
        /// Guard for OpenEBookAsync, separate from IsBusy so opening a book is not blocked while a
        /// list is loading.
        /// </summary>
        private bool isOpenEbookHandlerRunning;

        private bool isTextValid;

        private bool isUserLoggedIn;

        private ICommand loadMoreAudioBooksCommand;

        private ICommand loadMoreAuthorsCommand;

        private ICommand loadMoreBooksCommand;

        private ICommand loadMoreEBooksCommand;

        private ICommand loadMoreFreeBooksCommand;
        private ICommand openAuthorProfileCommand;
        private ICommand openEBookCommand;
        private ICommand openFilteredBookStoreCommand;
        private Command searchCommand;

        private string searchText;

        /// <summary>
        /// -1 means no tab chosen yet; OnAppearing replaces it with 0, and every change goes
        /// through OnSelectedTabChanged.
        /// </summary>
        private int selectedTabIndex = -1;

        private ICommand toggleMenuCommand;
        private Command validateTextCommand;

        /// <summary>
        /// Every collection is created and registered before the connectivity and message handlers
        /// are attached, so a handler that starts a load finds its collection in place.
        /// </summary>
        public BookStoreViewModel(
            ISettingService settingService,
            INavigationService navigationService,
            IBookStoreService bookStoreService,
            IUserDialogs userDialogs,
            IAuthenticationService authService,
            ISearchService searchService,
            IEBookShelfRepositoryService bookShelfRepoService,
            ICrashReportingService crashReportingService,
            IAnalyticsService analyticsService,
            IAuthorProfileService authorProfileService,
            IDialogService dialogService) : base(crashReportingService, analyticsService, navigationService)
        {
            this.settingService = settingService;
            this.navigationService = navigationService;
            this.bookStoreService = bookStoreService;
            this.authService = authService;
            this.searchService = searchService;
            this.userDialogs = userDialogs;
            this.bookShelfRepoService = bookShelfRepoService;
            this.crashReportingService = crashReportingService;
            this.analyticsService = analyticsService;
            this.authorProfileService = authorProfileService;
            BooksInStore = new ObservableRangeCollection<BookStoreItemViewModel>();
            // Registering a collection lets bindings accept changes made on other threads;
            // Xamarin.Forms then routes its reads and writes of that collection through
            // ObservableCollectionCallback.
            BindingBase.EnableCollectionSynchronization(BooksInStore, booksInStoreCollectionSyncObject, ObservableCollectionCallback);

            AudioBooksInStore = new ObservableRangeCollection<BookStoreItemViewModel>();
            BindingBase.EnableCollectionSynchronization(AudioBooksInStore, audioBooksInStoreCollectionSyncObject, ObservableCollectionCallback);

            EBooksInStore = new ObservableRangeCollection<BookStoreItemViewModel>();
            BindingBase.EnableCollectionSynchronization(EBooksInStore, eBooksInStoreCollectionSyncObject, ObservableCollectionCallback);

            FreeBooksInStore = new ObservableRangeCollection<BookStoreItemViewModel>();
            BindingBase.EnableCollectionSynchronization(FreeBooksInStore, freeBooksInStoreCollectionSyncObject, ObservableCollectionCallback);

            BookCategory = new ObservableCollection<SearchOption>();
            BindingBase.EnableCollectionSynchronization(BookCategory, bookCategoryCollectionSyncObject, ObservableCollectionCallback);

            AuthorsInStore = new ObservableCollection<AuthorProfileItemViewModel>();
            BindingBase.EnableCollectionSynchronization(AuthorsInStore, authorInStoreCollectionSyncObject, ObservableCollectionCallback);

            // Static event; the handler refetches only when the device moves from offline to
            // online.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // Both the login and logout messages re-read the status from the auth service instead
            // of taking it from the message.
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserLoggedIn", (sender) =>
            {
                IsUserLoggedIn = authService.CheckLoginStatus();
            });

            MessagingCenter.Subscribe<ViewModelBase>(this, "UserLoggedOut", (sender) =>
            {
                IsUserLoggedIn = authService.CheckLoginStatus();
            });

            // Maps a tab name to an index: "store" gives 0, "storefree" 3, "tabnamestoreauthor" 4,
            // and anything else falls back to 0. Equals is called on tabname, so it must not be
            // null. The change runs on the main thread and, through the SelectedTabIndex setter,
            // may start a first-page load.
            MessagingCenter.Subscribe<ViewModelBase, string>(this, "TabSwitchRequest", async (sender, tabname) =>
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    if (tabname.Equals("store"))
                    {
                        SelectedTabIndex = 0;
                    }
                    else if (tabname.Equals("storefree"))
                    {
                        SelectedTabIndex = 3;
                    }
                    else if (tabname.Equals("tabnamestoreauthor"))
                    {
                        SelectedTabIndex = 4;
                    }
                    else
                    {
                        SelectedTabIndex = 0;
                    }
                });
            });
            this.dialogService = dialogService;
        }

        public ICommand ActivateSearchCommand
        {
            // Commands are created on first get and cached, so bindings keep reusing one instance.
            get { return activateSearchCommand ?? (activateSearchCommand = new Command(ActivateSearch)); }
        }

        public ObservableRangeCollection<BookStoreItemViewModel> AudioBooksInStore { get; set; }

        public ObservableCollection<AuthorProfileItemViewModel> AuthorsInStore { get; set; }

        /// <summary>
        /// Typed as IList but holds an ObservableCollection, so bound views still receive change
        /// notifications.
        /// </summary>
        public IList<SearchOption> BookCategory { get; set; }

        public ObservableRangeCollection<BookStoreItemViewModel> BooksInStore { get; set; }

        public ObservableRangeCollection<BookStoreItemViewModel> EBooksInStore { get; set; }

        public ICommand FilterAudioBooksCommand
        {
            get
            {
                // Runs the same audio-book loader as LoadMoreAudioBooksCommand, so it appends the
                // next page rather than resetting the list.
                return filterAudioBooksCommand ?? (filterAudioBooksCommand = new Command(async () =>
                {
                    await LoadMoreAudioBooksFromStore();
                }));
            }
        }

        public ObservableRangeCollection<BookStoreItemViewModel> FreeBooksInStore { get; set; }

        public bool IsLoadingAllBooks
        {
            get { return isLoadingAllBooks; }
            set { SetProperty(ref isLoadingAllBooks, value); }
        }

        public bool IsLoadingAudioBooks
        {
            get { return isLoadingAudioBooks; }
            set { SetProperty(ref isLoadingAudioBooks, value); }
        }

        public bool IsLoadingAuthors
        {
            get { return isLoadingAuthors; }
            set { SetProperty(ref isLoadingAuthors, value); }
        }

        public bool IsLoadingEBooks
        {
            get { return isLoadingEBooks; }
            set { SetProperty(ref isLoadingEBooks, value); }
        }

        public bool IsLoadingFreeBooks
        {
            get { return isLoadingFreeBooks; }
            set { SetProperty(ref isLoadingFreeBooks, value); }
        }

        /// <summary>
        /// Set from Connectivity in OnAppearing and on each connectivity change;
        /// InitSearchCategories reads it to decide whether to report errors.
        /// </summary>
        public bool IsOffline
        {
            get { return isOffline; }
            set { SetProperty(ref isOffline, value); }
        }

        public bool IsTextValid
        {
            get { return isTextValid; }
            set { SetProperty(ref isTextValid, value); }
        }

        /// <summary>
        /// OpenEBookAsync reads this to decide whether a book already on the shelf opens from the
        /// shelf.
        /// </summary>
        public bool IsUserLoggedIn
        {
            get { return isUserLoggedIn; }
            set { SetProperty(ref isUserLoggedIn, value); }
        }

        public ICommand LoadMoreAudioBooksCommand
        {
            get { return loadMoreAudioBooksCommand ?? (loadMoreAudioBooksCommand = new Command(async () => { await LoadMoreAudioBooksFromStore(); })); }
        }

        public ICommand LoadMoreAuthorsCommand
        {
            get { return loadMoreAuthorsCommand ?? (loadMoreAuthorsCommand = new Command(async () => { await LoadMoreAuthorListAsync(); })); }
        }

        public ICommand LoadMoreBooksCommand
        {
            get { return loadMoreBooksCommand ?? (loadMoreBooksCommand = new Command(async () => { await LoadMoreBooksFromStore(); })); }
        }

        public ICommand LoadMoreEBookCommand
        {
            get { return loadMoreEBooksCommand ?? (loadMoreEBooksCommand = new Command(async () => { await LoadMoreEBooksFromStore(); })); }
        }

        public ICommand LoadMoreFreeBooksCommand
        {
            get { return loadMoreFreeBooksCommand ?? (loadMoreFreeBooksCommand = new Command(async () => { await LoadMoreFreeBooksFromStore(); })); }
        }

        public ICommand OpenAuthorProfileCommand
        {
            // The tapped item arrives as the parameter; OpenAuthorProfileAsync ignores anything
            // that is not an AuthorProfileItemViewModel.
            get { return openAuthorProfileCommand ?? (openAuthorProfileCommand = new Command(async (item) => await OpenAuthorProfileAsync(item))); }
        }

        public ICommand OpenEBookCommand
        {
            get { return openEBookCommand ?? (openEBookCommand = new Command(async (item) => await OpenEBookAsync(item))); }
        }

        public ICommand OpenFilteredBookStoreCommand
        {
            get { return openFilteredBookStoreCommand ?? (openFilteredBookStoreCommand = new Command<object>(async category => { await OpenFilteredBookStore(category); })); }
        }

        public ICommand SearchCommand
        {
            get { return searchCommand ?? (searchCommand = new Command(Search)); }
        }

        public string SearchText
        {
            get { return searchText; }
            set { SetProperty(ref searchText, value); }
        }

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            // Prism's SetProperty calls OnSelectedTabChanged only when the value changes, so
            // setting the current tab again loads nothing.
            set { SetProperty(ref selectedTabIndex, value, OnSelectedTabChanged); }
        }

        public ICommand ToggleMenuCommand
        {
            // The bool argument is forwarded as the open or closed state in the ToggleCategoryMenu
            // message.
            get { return toggleMenuCommand ?? (toggleMenuCommand = new Command<bool>((arg) => { ToggleMenu(arg); })); }
        }

        public ICommand ValidateTextCommand
        {
            get { return validateTextCommand ?? (validateTextCommand = new Command(ValidateText)); }
        }

        /// <summary>
        /// async void because the lifecycle interface returns void; the whole setup runs on the
        /// main thread.
        /// </summary>
        public async void OnAppearing()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                // Later appearances skip everything, so login state, offline state and categories
                // are read once per instance here and afterwards change only through messages and
                // connectivity events.
                if (!IsFirstLoad)
                {
                    return;
                }

                IsUserLoggedIn = authService.CheckLoginStatus();
                // Anything other than full Internet access, such as local or constrained access,
                // counts as offline.
                IsOffline = Connectivity.NetworkAccess != NetworkAccess.Internet;
                // Categories are awaited before the tab is set. Setting the tab starts a loader
                // that raises IsBusy before its first await, and InitSearchCategories returns
                // early while IsBusy is true, so the reverse order would skip the category fetch.
                await InitSearchCategories();

                // A TabSwitchRequest handled earlier may already have chosen a tab; only the -1
                // default is replaced.
                if (SelectedTabIndex == -1)
                {
                    SelectedTabIndex = 0;
                }

                IsFirstLoad = false;

                // Starts with the category menu closed.
                MessagingCenter.Send<ViewModelBase, bool>(this, "ToggleCategoryMenu", false);
            });
        }

        public void OnDisappearing()
        {
        }

        /// <summary>
        /// Per instance, so a view model made again (when the app starts again) runs the setup in
        /// OnAppearing once too, including the initial tab selection and the category fetch.
        /// </summary>
        private bool IsFirstLoad = true;

        /// <summary>
        /// Opens search modally with no term; the returned task is not awaited.
        /// </summary>
        private void ActivateSearch()
        {
            try
            {
                navigationService.NavigateAsync("SearchView", useModalNavigation: true);
            }
            catch (Exception)
            {
                // Swallow
            }
        }

        /// <summary>
        /// Only an offline-to-online transition refetches. IsOffline is cleared first so that
        /// InitSearchCategories reports failures again, since it skips crash reporting while
        /// offline.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (IsOffline && e.NetworkAccess == NetworkAccess.Internet)
            {
                IsOffline = (e.NetworkAccess != NetworkAccess.Internet);
                await InitSearchCategories();
                await RefreshStoreAsync();
            }
            else
            {
                IsOffline = (e.NetworkAccess != NetworkAccess.Internet);
            }
        }

        /// <summary>
        /// Returns at once while IsBusy is set, including while any list loader runs. Categories
        /// are replaced only when the service returns at least one subject; a null or empty result
        /// leaves the previous list in place. Example: subject History becomes OptionTitle History
        /// and OptionGroup Subject,History.
        /// </summary>
        private async Task InitSearchCategories()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                var searchOptions = await searchService.GetSearchOptionsAsync();
                if (searchOptions != null && searchOptions.Subjects != null && searchOptions.Subjects.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        BookCategory.Clear();
                        foreach (string subject in searchOptions.Subjects.ToArray())
                        {
                            BookCategory.Add(new SearchOption()
                            {
                                OptionGroup = $"Subject,{subject}",
                                OptionTitle = subject,
                            });
                        }
                    });
                }
            }
            catch (Exception exc)
            {
                // Failures while offline are expected and are not reported.
                if (!IsOffline)
                {
                    await crashReportingService.TrackErrorAsync(exc);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Appends the next audio-book page. Unlike the other book loaders it keeps the service's
        /// order instead of sorting by CreatedDate.
        /// </summary>
        private async Task LoadMoreAudioBooksFromStore()
        {
            if (IsLoadingAudioBooks)
            {
                return;
            }

            try
            {
                // This flag only blocks overlapping loads of this one list; IsBusy is raised as
                // well so the shared guards elsewhere hold off.
                IsLoadingAudioBooks = true;
                IsBusy = true;
                // The page counter is advanced before the request, so the first call asks for page
                // 1. When the service returns null or an empty batch, or the request fails, the
                // counter is stepped back. The next call then asks for the same page again instead
                // of skipping it.
                BookStoreAudioBooksCurrentPage++;
                // ConfigureAwait(false) lets the rest of the method continue off the UI thread,
                // which is why the items are added through InvokeOnMainThreadAsync.
                var nextBatch = (await bookStoreService.GetAudioBooksOnlyAsync(BookStoreAudioBooksCurrentPage, BookStorePageSize).ConfigureAwait(false))?.ToList();
                if (nextBatch != null && nextBatch.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        foreach (var book in nextBatch)
                        {
                            // The currency falls back to USD when the setting is missing or not a
                            // string; it is read again for every item.
                            AudioBooksInStore.Add(new BookStoreItemViewModel(book, (settingService["currency"] as string) ?? "USD"));
                        }
                    });
                }
                else
                {
                    BookStoreAudioBooksCurrentPage--;
                }
            }
            catch (Exception exc)
            {
                BookStoreAudioBooksCurrentPage--;
                await crashReportingService.TrackErrorAsync(exc);
            }
            finally
            {
                IsLoadingAudioBooks = false;
                // IsBusy is a single shared flag, so clearing it here clears it even if another
                // loader is still running.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same paging pattern as the book loaders, using AuthorsPageSize; authors are appended in
        /// the order the service returns them.
        /// </summary>
        private async Task LoadMoreAuthorListAsync()
        {
            if (IsLoadingAuthors)
            {
                return;
            }

            try
            {
                IsLoadingAuthors = true;
                IsBusy = true;

                // Example: the first visit to the author tab moves the counter from 0 to 1 and
                // asks for page 1 with 15 authors on a phone; an empty reply returns it to 0, so
                // the next visit to the tab tries again.
                AuthorsCurrentPage++;

                var allAuthorsList = (await authorProfileService.GetAllAuthorsAsync(AuthorsCurrentPage, AuthorsPageSize).ConfigureAwait(false))?.ToList();
                if (allAuthorsList != null && allAuthorsList.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        foreach (var author in allAuthorsList)
                        {
                            AuthorsInStore.Add(new AuthorProfileItemViewModel(author));
                        }
                    });
                }
                else
                {
                    AuthorsCurrentPage--;
                }
            }
            catch (Exception exc)
            {
                AuthorsCurrentPage--;
                await crashReportingService.TrackErrorAsync(exc);
            }
            finally
            {
                IsLoadingAuthors = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Each batch is sorted newest first by CreatedDate before it is appended, so the order
        /// holds within a page, but a later page always goes after earlier ones whatever its dates.
        /// </summary>
        private async Task LoadMoreBooksFromStore()
        {
            if (IsLoadingAllBooks)
            {
                return;
            }

            try
            {
                IsLoadingAllBooks = true;
                IsBusy = true;
                // Example: counter 2 becomes 3 and page 3 is requested; a failure or empty reply
                // puts it back to 2, so the next scroll asks for page 3 again.
                BookStoreAllBooksCurrentPage++;
                var nextBatch = (await bookStoreService.GetBooksAsync(BookStoreAllBooksCurrentPage, BookStorePageSize).ConfigureAwait(false))?.ToList();
                if (nextBatch != null && nextBatch.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        foreach (var book in nextBatch.OrderByDescending(b => b.CreatedDate))
                        {
                            BooksInStore.Add(new BookStoreItemViewModel(book, (settingService["currency"] as string) ?? "USD"));
                        }
                    });
                }
                else
                {
                    BookStoreAllBooksCurrentPage--;
                }
            }
            catch (Exception exc)
            {
                BookStoreAllBooksCurrentPage--;
                await crashReportingService.TrackErrorAsync(exc);
            }
            finally
            {
                IsLoadingAllBooks = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same pattern as LoadMoreBooksFromStore, for e-books only, including the newest-first
        /// sort within each batch.
        /// </summary>
        private async Task LoadMoreEBooksFromStore()
        {
            if (IsLoadingEBooks)
            {
                return;
            }

            try
            {
                IsLoadingEBooks = true;
                IsBusy = true;
                BookStoreEBooksCurrentPage++;
                var nextBatch = (await bookStoreService.GetEBooksOnlyAsync(BookStoreEBooksCurrentPage, BookStorePageSize).ConfigureAwait(false))?.ToList();
                if (nextBatch != null && nextBatch.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        foreach (var book in nextBatch.OrderByDescending(b => b.CreatedDate))
                        {
                            EBooksInStore.Add(new BookStoreItemViewModel(book, (settingService["currency"] as string) ?? "USD"));
                        }
                    });
                }
                else
                {
                    BookStoreEBooksCurrentPage--;
                }
            }
            catch (Exception exc)
            {
                BookStoreEBooksCurrentPage--;
                await crashReportingService.TrackErrorAsync(exc);
            }
            finally
            {
                IsLoadingEBooks = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same pattern for free books; tab index 3 and the storefree tab message both lead here.
        /// </summary>
        private async Task LoadMoreFreeBooksFromStore()
        {
            if (IsLoadingFreeBooks)
            {
                return;
            }

            try
            {
                IsLoadingFreeBooks = true;
                IsBusy = true;
                BookStoreFreeBooksCurrentPage++;
                var nextBatch = (await bookStoreService.GetFreeBooksAsync(BookStoreFreeBooksCurrentPage, BookStorePageSize).ConfigureAwait(false))?.ToList();
                if (nextBatch != null && nextBatch.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        foreach (var book in nextBatch.OrderByDescending(b => b.CreatedDate))
                        {
                            FreeBooksInStore.Add(new BookStoreItemViewModel(book, (settingService["currency"] as string) ?? "USD"));
                        }
                    });
                }
                else
                {
                    BookStoreFreeBooksCurrentPage--;
                }
            }
            catch (Exception exc)
            {
                BookStoreFreeBooksCurrentPage--;
                await crashReportingService.TrackErrorAsync(exc);
            }
            finally
            {
                IsLoadingFreeBooks = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Xamarin.Forms calls this for every access to a registered collection. The lock is taken
        /// on the collection instance, so reads and writes of one collection run one at a time
        /// while different collections do not block each other.
        /// </summary>
        private void ObservableCollectionCallback(IEnumerable collection, object context, Action accessMethod, bool writeAccess)
        {
            // `lock` ensures that only one thread access the collection at a time
            lock (collection)
            {
                // accessMethod is the read or write Xamarin.Forms wants to perform; a null one is
                // skipped.
                accessMethod?.Invoke();
            }
        }

        /// <summary>
        /// A tab's list loads here only while its page counter is 0. That means the first visit, or
        /// a later visit after the first page came back empty or failed and the counter was rolled
        /// back to 0.
        /// Tabs already holding data are not reloaded, and indexes outside 0 to 4 do nothing.
        /// </summary>
        private async void OnSelectedTabChanged()
        {
            switch (SelectedTabIndex)
            {
                case 0:
                    if (BookStoreAllBooksCurrentPage == 0)
                    {
                        await LoadMoreBooksFromStore();
                    }
                    break;

                case 1:
                    if (BookStoreAudioBooksCurrentPage == 0)
                    {
                        await LoadMoreAudioBooksFromStore();
                    }
                    break;

                case 2:
                    if (BookStoreEBooksCurrentPage == 0)
                    {
                        await LoadMoreEBooksFromStore();
                    }
                    break;

                case 3:
                    if (BookStoreFreeBooksCurrentPage == 0)
                    {
                        await LoadMoreFreeBooksFromStore();
                    }
                    break;

                case 4:
                    if (AuthorsCurrentPage == 0)
                    {
                        await LoadMoreAuthorListAsync();
                    }

                    break;
            }
        }

        /// <summary>
        /// Does nothing while IsBusy is set, so tapping an author has no effect while any list
        /// loader or the category fetch is running. The whole item view model is passed on as
        /// selectedAuthor.
        /// </summary>
        private async Task OpenAuthorProfileAsync(object item)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            var selectedAuthor = item as AuthorProfileItemViewModel;
            if (selectedAuthor != null)
            {
                var parameters = new NavigationParameters
                {
                    { "selectedAuthor", selectedAuthor },
                };
                await navigationService.NavigateAsync("AuthorProfile", parameters);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Picks the page by shelf state: a logged-in user who already has the book on the shelf
        /// goes to ShelfDetail with only the book's Id; otherwise BookDetail receives the whole
        /// item view model. The finally clears the guard even when the shelf check or navigation
        /// throws, and the exception then reaches the command.
        /// </summary>
        private async Task OpenEBookAsync(object item)
        {
            if (isOpenEbookHandlerRunning)
            {
                return;
            }

            isOpenEbookHandlerRunning = true;

            try
            {
                BookStoreItemViewModel selectedBook = item as BookStoreItemViewModel;
                if (selectedBook != null)
                {
                    // The shelf repository is queried first, even for a logged-out user, because
                    // && evaluates left to right.
                    if (await bookShelfRepoService.CheckBookExistsInShelfAsync(selectedBook.Id) && IsUserLoggedIn)
                    {
                        var parameters = new NavigationParameters
                        {
                            { "selectedBook", selectedBook.Id }
                        };
                        await navigationService.NavigateAsync("ShelfDetail", parameters);
                    }
                    else
                    {
                        var parameters = new NavigationParameters
                        {
                            { "selectedBook", selectedBook }
                        };
                        await navigationService.NavigateAsync("BookDetail", parameters);
                    }
                }
            }
            finally
            {
                isOpenEbookHandlerRunning = false;
            }
        }

        /// <summary>
        /// Closes the category menu before navigating. The arguments after the parameters are
        /// Prism's useModalNavigation and animated, both false, so the page is pushed without
        /// animation; the category object is handed on unchanged.
        /// </summary>
        private async Task OpenFilteredBookStore(object category)
        {
            MessagingCenter.Send<ViewModelBase, bool>(this, "ToggleCategoryMenu", false);

            var parameters = new NavigationParameters
                {
                    {
                        "selectedCategory", category
                    }
                };
            await navigationService.NavigateAsync("BookStoreByCategory", parameters, false, false);
        }
        /// <summary>
        /// Appends the next page of all books rather than clearing and reloading; the other tabs'
        /// lists are left as they are.
        /// </summary>
        private async Task RefreshStoreAsync()
        {
            await LoadMoreBooksFromStore();
        }

        /// <summary>
        /// The parameters are built before SearchText is cleared, so the entered term still reaches
        /// SearchView. Navigation is not awaited, so the box is emptied without waiting for the
        /// page to open.
        /// </summary>
        private void Search()
        {
            var parameters = new NavigationParameters
                {
                    {
                        "SearchTerm", SearchText
                    }
                };
            navigationService.NavigateAsync("SearchView", parameters, useModalNavigation: true);
            SearchText = string.Empty;
        }

        private void ToggleMenu(bool arg)
        {
            MessagingCenter.Send<ViewModelBase, bool>(this, "ToggleCategoryMenu", arg);
        }

        /// <summary>
        /// Valid means not null or whitespace-only and at least 3 characters: "ab" fails, "abc"
        /// passes, and three spaces fail despite their length. After IsTextValid is updated,
        /// CanExecuteChanged is raised on SearchCommand so bound controls query it again.
        /// </summary>
        private void ValidateText()
        {
            IsTextValid = !(string.IsNullOrWhiteSpace(SearchText) || SearchText.Length < 3);
            (SearchCommand as Command).ChangeCanExecute();
        }
    }
}
