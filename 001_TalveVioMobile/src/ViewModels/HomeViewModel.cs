/*
 * Drives the home screen. It fills four bound lists (new arrivals, free books, top authors and
 * kids-category books) from remote services, tracks login and connectivity state, and routes taps
 * to store tabs, sign-in, settings, book pages and author pages. The first load starts from
 * whichever of OnAppearing or the OnAppResume message runs first, because both are gated by the
 * static IsFirstLoad flag. Later loads come from RefreshAllCommand or from connectivity returning
 * to Internet. LoadAllAsync starts the four Update methods together; each one fetches off the UI
 * thread, then clears and refills its collection on the main thread. Messages from other view
 * models keep IsUserLoggedIn and CurrentUserFullName current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Views;
using TalveVio.Mobile.Views.Account;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Navigation.TabbedPages;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    public class HomeViewModel : ViewModelBase, IPageLifecycleAware
    {
        /// <summary>
        /// Static, so it is shared by every HomeViewModel instance for the life of the process.
        /// OnAppearing, the OnAppResume handler and LoadAllAsync all clear it, so only the first of
        /// those entry points triggers the initial load.
        /// </summary>
        static bool IsFirstLoad = true;
        /// <summary>
        /// The same key is passed to the search service for the home list and as the navigation
        /// parameter in GotoStoreKidsCategoryAsync, so both screens show the same category.
        /// </summary>
        const string kidsCategory = "kids";

        private readonly IAnalyticsService analyticsService;
        private readonly IAuthorProfileService authorProfileService;
        private readonly IAuthenticationService authService;
        private readonly IEBookShelfRepositoryService bookShelfRepoService;
        private readonly IBookStoreService bookStoreService;
        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private readonly ISearchService searchService;
        private readonly ISettingService settingService;
        private string category;
        private string currentUserFullName;
        private ICommand gotoAllAuthorsCommand;
        private ICommand gotoLoginCommand;
        private ICommand gotoStoreCommand;
        private ICommand gotoStoreFreeBookCommand;
        private ICommand gotoStoreKidsCategoryCommand;
        private bool isLoadingBooksCategoryList;
        private bool isLoadingBooksForCategory;
        private bool isLoadingFreeBooks;
        private bool isLoadingNewArrivals;
        private bool isLoadingTopAuthors;
        private bool isLoadingTopSellers;
        private bool isOffline;
        private bool isRefreshing;
        private bool isUserLoggedIn;
        private IAsyncCommand<object> openAuthorProfileCommand;
        private IAsyncCommand<object> openEBookCommand;
        private IAsyncCommand openSettingCommand;
        private IAsyncCommand refreshAllCommand;
        /// <summary>
        /// There is one object per bound collection, each passed to EnableCollectionSynchronization
        /// as its context argument.
        /// </summary>
        private readonly object booksForCategoryCollectionSyncObject = new object();
        private readonly object freeEbooksCollectionSyncObject = new object();
        private readonly object newArrivalBooksCollectionSyncObject = new object();
        private readonly object topAuthorsCollectionSyncObject = new object();

        public HomeViewModel(
            ISettingService settingService,
            INavigationService navigationService,
            IBookStoreService bookStoreService,
            IAuthenticationService authService,
            IAuthorProfileService authorProfileService,
            IEBookShelfRepositoryService bookShelfRepoService,
            ICrashReportingService crashReportingService,
            IAnalyticsService analyticsService,
            ISearchService searchService
        ) : base(crashReportingService, analyticsService, navigationService)
        {
            this.settingService = settingService;
            this.navigationService = navigationService;
            this.bookStoreService = bookStoreService;
            this.authService = authService;
            this.authorProfileService = authorProfileService;
            this.bookShelfRepoService = bookShelfRepoService;
            this.crashReportingService = crashReportingService;
            this.analyticsService = analyticsService;
            this.searchService = searchService;

            //Initialize New Arral Books
            NewArrivalBooks = new ObservableCollection<BookStoreItemViewModel>();
            // Registering the collection makes the binding engine route its own reads and writes
            // through ObservableCollectionCallback. This lets views enumerate the list while the
            // Update methods change it.
            BindingBase.EnableCollectionSynchronization(NewArrivalBooks, newArrivalBooksCollectionSyncObject, ObservableCollectionCallback);

            TopAuthors = new ObservableCollection<AuthorProfileItemViewModel>();
            BindingBase.EnableCollectionSynchronization(TopAuthors, topAuthorsCollectionSyncObject, ObservableCollectionCallback);

            FreeEBooksList = new ObservableCollection<BookStoreItemViewModel>();
            BindingBase.EnableCollectionSynchronization(FreeEBooksList, freeEbooksCollectionSyncObject, ObservableCollectionCallback);

            BooksForCategoryList = new ObservableCollection<BookStoreItemViewModel>();
            BindingBase.EnableCollectionSynchronization(BooksForCategoryList, booksForCategoryCollectionSyncObject, ObservableCollectionCallback);

            // Connectivity changes can arrive at any time after construction and may start a full
            // reload (see Connectivity_ConnectivityChanged).
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // After another view model reports a login, this re-reads the login state and name on
            // the main thread. That raises change notifications, which also re-evaluate
            // GotoLoginCommand.
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserLoggedIn", async (sender) =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    IsUserLoggedIn = authService.CheckLoginStatus();
                    CurrentUserFullName = settingService.CurrentUserFullName;
                });
            });

            // A profile edit only changes the displayed name; the login flag is left as is.
            MessagingCenter.Subscribe<ViewModelBase>(this, "updateuserprofile", (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CurrentUserFullName = settingService.CurrentUserFullName;
                });
            });

            // The login flag is re-read from the auth service rather than forced to false, while
            // the name is cleared outright.
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserLoggedOut", async (sender) =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    IsUserLoggedIn = authService.CheckLoginStatus();
                    CurrentUserFullName = string.Empty;
                });
            });

            // This mirrors OnAppearing. Whichever runs first with IsFirstLoad true does the
            // initial load, and the other then sees false and skips it.
            MessagingCenter.Subscribe<App>(this, "OnAppResume", async (sender) =>
            {
                if (IsFirstLoad)
                {
                    IsFirstLoad = false;
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        IsUserLoggedIn = authService.CheckLoginStatus();
                        IsOffline = !(Connectivity.NetworkAccess == NetworkAccess.Internet);
                        if (IsUserLoggedIn)
                        {
                            CurrentUserFullName = settingService.CurrentUserFullName;
                        }
                        await LoadAllAsync();
                    });
                }
            });
        }

        /// <summary>
        /// A setter exists, but only the instance created in the constructor is registered for
        /// collection synchronization. The Update methods therefore refill the existing instance
        /// instead of replacing it.
        /// </summary>
        public IList<BookStoreItemViewModel> BooksForCategoryList { get; set; }
        public string Category { get => category; set => SetProperty(ref category, value); }

        public string CurrentUserFullName { get => currentUserFullName; set => SetProperty(ref currentUserFullName, value); }
        public IList<BookStoreItemViewModel> FreeEBooksList { get; set; }

        public ICommand GotoAllAuthorsCommand => gotoAllAuthorsCommand ?? (gotoAllAuthorsCommand = new Command(GotoAllAuthorsAsync));
        /// <summary>
        /// ObservesProperty makes the command re-run CanGotoLogin whenever IsOffline,
        /// IsUserLoggedIn or IsBusy raises a change, so the sign-in action is disabled while busy,
        /// already logged in or offline.
        /// </summary>
        public ICommand GotoLoginCommand => gotoLoginCommand ?? (gotoLoginCommand = new DelegateCommand(async () => await GotoLoginAsync(), CanGotoLogin)
            .ObservesProperty(() => IsOffline).ObservesProperty(() => IsUserLoggedIn).ObservesProperty(() => IsBusy));
        /// <summary>
        /// These commands call async void methods without awaiting them, so the IsBusy check inside
        /// each method is what drops repeated taps.
        /// </summary>
        public ICommand GotoStoreCommand => gotoStoreCommand ?? (gotoStoreCommand = new Command(() => GotoStoreAsync()));
        public ICommand GotoStoreFreeBookCommand => gotoStoreFreeBookCommand ?? (gotoStoreFreeBookCommand = new Command(() => GotoStoreFreeBookAsync()));
        public ICommand GotoStoreKidsCategoryCommand => gotoStoreKidsCategoryCommand ?? (gotoStoreKidsCategoryCommand = new Command(() => GotoStoreKidsCategoryAsync()));

        public bool IsLoadingBooksCategoryList { get => isLoadingBooksCategoryList; set => SetProperty(ref isLoadingBooksCategoryList, value); }
        public bool IsLoadingBooksForCategory { get => isLoadingBooksForCategory; set => SetProperty(ref isLoadingBooksForCategory, value); }
        public bool IsLoadingFreeBooks { get => isLoadingFreeBooks; set => SetProperty(ref isLoadingFreeBooks, value); }
        public bool IsLoadingNewArrivals { get => isLoadingNewArrivals; set => SetProperty(ref isLoadingNewArrivals, value); }
        public bool IsLoadingTopAuthors { get => isLoadingTopAuthors; set => SetProperty(ref isLoadingTopAuthors, value); }
        public bool IsLoadingTopSellers { get => isLoadingTopSellers; set => SetProperty(ref isLoadingTopSellers, value); }
        public bool IsOffline { get => isOffline; set => SetProperty(ref isOffline, value); }
        public bool IsRefreshing { get => isRefreshing; set => SetProperty(ref isRefreshing, value); }
        public bool IsUserLoggedIn { get => isUserLoggedIn; set => SetProperty(ref isUserLoggedIn, value); }
        public IList<BookStoreItemViewModel> NewArrivalBooks { get; set; }
        public IAsyncCommand<object> OpenAuthorProfileCommand => openAuthorProfileCommand ?? (openAuthorProfileCommand = new AsyncCommand<object>(profile => OpenAuthorProfileAsync(profile)));
        public IAsyncCommand<object> OpenEBookCommand => openEBookCommand ?? (openEBookCommand = new AsyncCommand<object>(item => OpenEBookAsync(item)));
        public IAsyncCommand OpenSettingCommand => openSettingCommand ?? (openSettingCommand = new AsyncCommand(GotoSettingAsync));
        /// <summary>
        /// allowsMultipleExecutions lets a new refresh start while one is still running. Overlap is
        /// absorbed per list: an Update method whose IsLoading flag is already set returns at once.
        /// </summary>
        public IAsyncCommand RefreshAllCommand => refreshAllCommand ?? (refreshAllCommand = new AsyncCommand(LoadAllAsync, allowsMultipleExecutions: true));
        public IList<BookStoreItemViewModel> TopAudioBooksList { get; set; }
        public IList<AuthorProfileItemViewModel> TopAuthors { get; set; }
        public IList<BookStoreItemViewModel> TopSellersList { get; set; }

        /// <summary>
        /// Prism calls this each time the page appears, but it only does work while IsFirstLoad is
        /// still true.
        /// </summary>
        public async void OnAppearing()
        {
            if (IsFirstLoad)
            {
                IsFirstLoad = false;
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    IsUserLoggedIn = authService.CheckLoginStatus();
                    // Only NetworkAccess.Internet counts as online; any other access level, such
                    // as Local or ConstrainedInternet, sets IsOffline.
                    IsOffline = !(Connectivity.NetworkAccess == NetworkAccess.Internet);
                    if (IsUserLoggedIn)
                    {
                        CurrentUserFullName = settingService.CurrentUserFullName;
                    }
                    await LoadAllAsync();
                });
            }
        }

        public void OnDisappearing()
        {
        }

        /// <summary>
        /// This is the can-execute check for GotoLoginCommand. For example, if IsBusy is false,
        /// IsUserLoggedIn is false and IsOffline is false, it returns true and sign-in is allowed.
        /// </summary>
        private bool CanGotoLogin()
        {
            return !IsBusy && !IsUserLoggedIn && !IsOffline;
        }

        /// <summary>
        /// Every event that reports Internet access triggers a full reload, even if the app was
        /// already online before the event. Events with no Internet access only update IsOffline.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsOffline = !(e.NetworkAccess == NetworkAccess.Internet);
            if (!IsOffline)
            {
                await LoadAllAsync();
            }
        }

        /// <summary>
        /// This first selects the Store tab and then sends TabSwitchRequest. The message names the
        /// inner tab the store screen should show, so a subscriber to that message must be
        /// listening by the time the tab is selected.
        /// </summary>
        private async void GotoAllAuthorsAsync()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            await navigationService.SelectTabAsync("StoreTab");
            MessagingCenter.Send<ViewModelBase, string>(this, "TabSwitchRequest", "tabnamestoreauthor");
            IsBusy = false;
        }

        private async Task GotoLoginAsync()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            // Sign-in is pushed non-modally with animation. IsBusy stays true until the navigation
            // task completes.
            await navigationService.NavigateAsync($"{nameof(SignInView)}", useModalNavigation: false, animated: true);
            IsBusy = false;
        }

        private async Task GotoSettingAsync()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            // The settings page is opened the same way as sign-in: a non-modal push, with IsBusy
            // guarding against double taps.
            await navigationService.NavigateAsync($"{nameof(SettingView)}", useModalNavigation: false, animated: true);
            IsBusy = false;
        }

        private async void GotoStoreAsync()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            await navigationService.SelectTabAsync("StoreTab");
            // This asks the store screen for its general "store" view. GotoStoreFreeBookAsync
            // differs only in sending "storefree".
            MessagingCenter.Send<ViewModelBase, string>(this, "TabSwitchRequest", "store");
            IsBusy = false;
        }

        private async void GotoStoreFreeBookAsync()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            await navigationService.SelectTabAsync("StoreTab");
            MessagingCenter.Send<ViewModelBase, string>(this, "TabSwitchRequest", "storefree");
            IsBusy = false;
        }

        private async void GotoStoreKidsCategoryAsync()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            await navigationService.SelectTabAsync("StoreTab");
            // After the Store tab is selected, BookStoreByCategory is pushed with the kids
            // category, matching the list shown on the home screen.
            await navigationService.NavigateAsync("BookStoreByCategory", new NavigationParameters { { "selectedCategory", kidsCategory } });
            IsBusy = false;
        }

        /// <summary>
        /// All four tasks are created before anything is awaited, so the fetches run concurrently.
        /// Each Update method catches and reports its own fetch errors, so one failing list does
        /// not stop the others. For example, if free books throw, the other three lists still
        /// refresh and IsRefreshing is still cleared.
        /// </summary>
        private async Task LoadAllAsync()
        {
            IsFirstLoad = false;

            var newArrivalsTask = UpdateNewArrivalList();
            var freeBooksTask = UpdateFreeBooksList();
            var topAuthorsTask = UpdateTopAuthorsList();
            var kidsBooksTask = UpdateCategorySelectedBooks(kidsCategory);
            await Task.WhenAll(newArrivalsTask, freeBooksTask, topAuthorsTask, kidsBooksTask);

            // This clears the pull-to-refresh indicator after all four lists have finished,
            // whether each one succeeded or not.
            IsRefreshing = false;
        }

        /// <summary>
        /// The binding engine calls this for every access to a synchronized collection. writeAccess
        /// is not checked, so reads and writes alike run inside a lock on the collection object.
        /// </summary>
        private void ObservableCollectionCallback(IEnumerable collection, object context, Action accessMethod, bool writeAccess)
        {
            lock (collection)
            {
                // ensure that callback code is never interrupted
                accessMethod?.Invoke(); // perform the access method, e.g. adding/removing items
            }
        }

        /// <summary>
        /// Anything other than an AuthorProfileItemViewModel is ignored. The two false arguments
        /// open the profile non-modally and without animation.
        /// </summary>
        private async Task OpenAuthorProfileAsync(object sender)
        {
            if (sender is AuthorProfileItemViewModel selectedAuthor)
            {
                var parameters = new NavigationParameters { { "selectedAuthor", selectedAuthor } };
                await navigationService.NavigateAsync("AuthorProfile", parameters, false, false);
            }
        }

        private async Task OpenEBookAsync(object item)
        {
            if (item is BookStoreItemViewModel selectedBook)
            {
                // The shelf lookup happens before the login check, so it runs even for logged-out
                // users.
                var isBookInShelf = await bookShelfRepoService.CheckBookExistsInShelfAsync(selectedBook.Id);
                // The shelf page gets only the book Id, while the store detail page gets the whole
                // item view model. A book already in the shelf still opens the store page when
                // nobody is logged in.
                if (isBookInShelf && IsUserLoggedIn)
                {
                    // Show My Shelf
                    var parameters = new NavigationParameters { { "selectedBook", selectedBook.Id } };
                    await navigationService.NavigateAsync("ShelfDetail", parameters);
                }
                else
                {
                    // Show Online Book detail
                    var parameters = new NavigationParameters { { "selectedBook", selectedBook } };
                    await navigationService.NavigateAsync("BookDetail", parameters, useModalNavigation: false, animated: true);
                }
            }
        }

        /// <summary>
        /// This is the shared refresh pattern. The flag guard skips overlapping calls, and the
        /// fetch resumes off the UI thread because of ConfigureAwait(false), so the collection
        /// change is marshalled back with InvokeOnMainThreadAsync. A null or empty result leaves
        /// the current list untouched rather than blanking it.
        /// </summary>
        private async Task UpdateCategorySelectedBooks(string category)
        {
            if (IsLoadingBooksForCategory)
            {
                return;
            }

            try
            {
                IsLoadingBooksForCategory = true;
                var ebooks = await searchService.GetBooksForCategoryAsync(category).ConfigureAwait(false);
                var ebookList = ebooks?.ToList();
                if (ebookList != null && ebookList.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        BooksForCategoryList.Clear();
                        foreach (var ebook in ebookList)
                        {
                            // Duplicate ids in the service result are skipped, and the first one
                            // wins. For example, ids 5, 7, 5 become two items, 5 and 7.
                            if (!BooksForCategoryList.Any(x => x.Id == ebook.Id))
                            {
                                // The currency comes from settings and falls back to "USD" when
                                // the value is missing or is not a string.
                                BooksForCategoryList.Add(new BookStoreItemViewModel(ebook, settingService["currency"] as string ?? "USD"));
                            }
                        }
                    });
                }
            }
            catch (Exception e)
            {
                // Errors are reported and swallowed, so LoadAllAsync's Task.WhenAll does not fault
                // because of this list.
                await crashReportingService.TrackErrorAsync(e);
            }
            finally
            {
                // This runs even when the fetch throws, so a failed load does not leave the guard
                // stuck and block later refreshes.
                IsLoadingBooksForCategory = false;
            }
        }

        /// <summary>
        /// This follows the same guard, fetch, main-thread refill and reset pattern as
        /// UpdateCategorySelectedBooks, using the free-books endpoint of the store service.
        /// </summary>
        private async Task UpdateFreeBooksList()
        {
            if (IsLoadingFreeBooks)
            {
                return;
            }

            try
            {
                IsLoadingFreeBooks = true;
                var ebooks = await bookStoreService.GetFreeBooksAsync().ConfigureAwait(false);
                var ebookList = ebooks?.ToList();
                if (ebookList != null && ebookList.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        FreeEBooksList.Clear();
                        foreach (var ebook in ebookList)
                        {
                            if (!FreeEBooksList.Any(x => x.Id == ebook.Id))
                            {
                                FreeEBooksList.Add(new BookStoreItemViewModel(ebook, settingService["currency"] as string ?? "USD"));
                            }
                        }
                    });

                }
            }
            catch (Exception e)
            {
                await crashReportingService.TrackErrorAsync(e);
            }
            finally
            {
                IsLoadingFreeBooks = false;
            }
        }

        /// <summary>
        /// This uses the same pattern for new arrivals. An empty response keeps the previously
        /// shown arrivals.
        /// </summary>
        private async Task UpdateNewArrivalList()
        {
            if (IsLoadingNewArrivals)
            {
                return;
            }

            try
            {
                IsLoadingNewArrivals = true;
                var ebooks = await bookStoreService.GetNewArrivalsAsync().ConfigureAwait(false);
                var ebookList = ebooks?.ToList();
                if (ebookList != null && ebookList.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        NewArrivalBooks.Clear();
                        foreach (var ebook in ebookList)
                        {
                            if (!NewArrivalBooks.Any(x => x.Id == ebook.Id))
                            {
                                NewArrivalBooks.Add(new BookStoreItemViewModel(ebook, settingService["currency"] as string ?? "USD"));
                            }
                        }
                    });
                }
            }
            catch (Exception e)
            {
                await crashReportingService.TrackErrorAsync(e);
            }
            finally
            {
                IsLoadingNewArrivals = false;
            }
        }

        /// <summary>
        /// This uses the same pattern for authors. AuthorProfileItemViewModel is built from the
        /// author alone, with no currency setting.
        /// </summary>
        private async Task UpdateTopAuthorsList()
        {
            if (IsLoadingTopAuthors)
            {
                return;
            }

            try
            {
                IsLoadingTopAuthors = true;
                var authorsEnumerable = await authorProfileService.GetTopAuthorsAsync().ConfigureAwait(false);
                var authors = authorsEnumerable?.ToList();
                if (authors != null && authors.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        TopAuthors.Clear();
                        foreach (var author in authors)
                        {
                            // The duplicate check here is also by Id, so an author returned twice
                            // appears once.
                            if (!TopAuthors.Any(x => x.Id == author.Id))
                            {
                                TopAuthors.Add(new AuthorProfileItemViewModel(author));
                            }
                        }
                    });
                }
            }
            catch (Exception e)
            {
                await crashReportingService.TrackErrorAsync(e);
            }
            finally
            {
                IsLoadingTopAuthors = false;
            }
        }
    }
}
