/*
 * Shows the books of one category and opens a chosen book. On forward navigation it reads
 * "selectedCategory", records the login and connectivity state, and fetches the category's books
 * off the UI thread. It then rebuilds the bound list on the main thread, with one
 * BookStoreItemViewModel per book, priced in the stored currency. A change from offline to
 * Internet triggers a refetch, and login or logout messages refresh the login flag. These
 * subscriptions start in the constructor and end only when the page is left by going back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    internal class BookStoreFilteredViewModel : ViewModelBase, INavigationAware
    {
        private readonly IAnalyticsService analyticsService;

        private readonly TalveVio.Mobile.Services.Remote.IAuthenticationService authService;

        private readonly IEBookShelfRepositoryService bookShelfRepoService;

        private readonly ICrashReportingService crashReportingService;

        private readonly INavigationService navigationService;

        private readonly ISearchService searchService;

        private readonly ISettingService settingService;

        private string catagory;

        private bool isOffline;

        /// <summary>
        /// Guards OpenEBookAsync against re-entry so repeated taps can't push several pages. It is
        /// set before the first await and cleared in a finally block, so a failed navigation still
        /// releases it.
        /// </summary>
        private bool isOpenEbookHandlerRunning;

        private bool isUserLoggedIn;

        private IAsyncCommand<object> openEBookCommand;

        public BookStoreFilteredViewModel(IAnalyticsService analyticsService, ICrashReportingService crashReportingService,
            INavigationService navigationService, ISearchService searchService, IEBookShelfRepositoryService bookShelfRepoService,
            TalveVio.Mobile.Services.Remote.IAuthenticationService authService,
            ISettingService settingService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            // One instance lives for the whole view model, and fetches replace its contents rather
            // than the collection itself. The view therefore keeps observing the same
            // ObservableCollection.
            BooksInCategory = new ObservableCollection<BookStoreItemViewModel>();

            this.analyticsService = analyticsService;
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.searchService = searchService;
            this.bookShelfRepoService = bookShelfRepoService;
            this.authService = authService;
            this.settingService = settingService;

            // The static Connectivity event keeps a reference to this instance until
            // OnNavigatedFrom removes the handler on a back navigation.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            // The handlers ignore the sender and ask the auth service for the current status
            // again.
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserLoggedIn", sender =>
            {
                IsUserLoggedIn = this.authService.CheckLoginStatus();
            });
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserLoggedOut", sender =>
            {
                IsUserLoggedIn = this.authService.CheckLoginStatus();
            });
        }

        public IList<BookStoreItemViewModel> BooksInCategory { set; get; }

        public string Category
        {
            get => catagory;

            set => SetProperty(ref catagory, value);
        }

        public bool IsOffline
        {
            get => isOffline;
            set => SetProperty(ref isOffline, value);
        }

        public bool IsUserLoggedIn
        {
            set
            {
                SetProperty(ref isUserLoggedIn, value);
            }

            get => isUserLoggedIn;
        }

        /// <summary>
        /// The command is built on first access and cached in openEBookCommand.
        /// </summary>
        public IAsyncCommand<object> OpenEBookCommand => openEBookCommand ?? (openEBookCommand =
                                                             new AsyncCommand<object>(item => OpenEBookAsync(item)));

        /// <summary>
        /// No work is done here; all parameter handling happens in OnNavigatedTo.
        /// </summary>
        public void Initialize(INavigationParameters parameters)
        {

        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Going back closes this page for good, so its view model stops listening.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                MessagingCenter.Unsubscribe<ViewModelBase>(this, "UserLoggedIn");
                MessagingCenter.Unsubscribe<ViewModelBase>(this, "UserLoggedOut");
            }
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // get parameters value 
            if (parameters?.GetNavigationMode() == NavigationMode.Back) return;
            // A null parameters object gets past the Back check, because the null-conditional
            // comparison is false. It is logged here and nothing is loaded.
            if (parameters == null)
            {
                await crashReportingService.TrackErrorAsync(new Exception("Parameter is null while navigating to BookStoreFiltered."), null);
                return;
            }

            // Both flags are set before the fetch, so the view shows the offline and login state
            // even if loading fails.
            IsUserLoggedIn = authService.CheckLoginStatus();
            IsOffline = Connectivity.NetworkAccess != NetworkAccess.Internet;
            Category = parameters?.GetValue<string>("selectedCategory");


            // The fetch also runs when offline; any failure is caught and logged inside
            // FetchSearchResultAsync.
            await FetchSearchResultAsync(Category);
        }


        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only an offline-to-Internet transition reloads. For example, with IsOffline true and
            // an event reporting Internet, the flag becomes false and the list is fetched again.
            // Losing the connection only sets the flag and keeps the books already shown.
            if (IsOffline && e.NetworkAccess == NetworkAccess.Internet)
            {
                IsOffline = e.NetworkAccess != NetworkAccess.Internet;
                await FetchSearchResultAsync(Category);
            }
            else 
            {
                IsOffline = e.NetworkAccess != NetworkAccess.Internet;
            }
        }


        private async Task FetchSearchResultAsync(string category)
        {
            IsBusy = true;
            try
            {
                // ConfigureAwait(false) lets the rest of the method resume off the UI thread. That
                // is why changes to the collection are marshalled through InvokeOnMainThreadAsync.
                var booksForCategory = await searchService.GetBooksForCategoryAsync(category).ConfigureAwait(false);


                await Device.InvokeOnMainThreadAsync(() =>
                {
                    // The list is cleared even when the result is null or empty, so such a result
                    // leaves no books from an earlier fetch.
                    BooksInCategory.Clear();

                    if (booksForCategory != null && booksForCategory.Any())
                    {
                        foreach (var book in booksForCategory)
                        {
                            // The currency setting is read for each book. "USD" is used when the
                            // setting is missing or is not a string.
                            BooksInCategory.Add(new BookStoreItemViewModel(book, settingService["currency"] as string ?? "USD"));
                        }
                    }
                });
            }
            catch (Exception ex) 
            {
                // The exception is recorded with the category attached and is not rethrown, so the
                // awaiting caller continues normally.
                await crashReportingService.TrackErrorAsync(ex, new Dictionary<string, string>
                {
                    {nameof(category), category}
                });

            }
            finally
            {
                // The finally block resets IsBusy whether the fetch succeeded or failed.
                IsBusy = false;
            }
        }

        private async Task OpenEBookAsync(object item)
        {
            // avoid openning multiple page
            if (isOpenEbookHandlerRunning) return;
            // The flag is set synchronously before any await, so a second tap during the shelf
            // check or navigation returns at once.
            isOpenEbookHandlerRunning = true;

            try
            {
                // Arguments that are not a BookStoreItemViewModel are ignored.
                if (item is BookStoreItemViewModel selectedBook)
                {
                    var isBookInShelf = await bookShelfRepoService.CheckBookExistsInShelfAsync(selectedBook.Id);
                    // Both conditions are required. A book that is on the shelf while the user is
                    // logged out still goes to BookDetail.
                    if (isBookInShelf && IsUserLoggedIn)
                    {
                        var parameters = new NavigationParameters
                        {
                            {"selectedBook", selectedBook.Id }
                        };
                        // ShelfDetail receives only the book id string.
                        await navigationService.NavigateAsync("ShelfDetail", parameters);

                    }
                    else
                    {
                        var parameters = new NavigationParameters
                        {
                            {"selectedBook", selectedBook }
                        };
                        // BookDetail receives the whole item view model, not just its id.
                        await navigationService.NavigateAsync("BookDetail", parameters);
                    }

                }
            }
            finally
            {
                isOpenEbookHandlerRunning = false;
            }
        }

    }


    /// <summary>
    /// Wraps a BookInfo for display. Most properties read through to BookInfo on every access,
    /// while Authors, Categories, PriceList and Summary are copied once at construction.
    /// </summary>
    public class BookStoreItemViewModel : BindableViewModel
    {
        private bool isAlreadyDownloaded;
        private PriceInfo price;

        // use this constructor to filter displayed price information
        public BookStoreItemViewModel(BookInfo bookInfo, string currencySelected)        
        {
            BookInfo = bookInfo;
            // The price list is copied, so later changes to PriceList do not touch BookInfo. A
            // null PriceInfos becomes an empty list.
            PriceList = BookInfo.PriceInfos != null ?
                new List<PriceInfo>(BookInfo.PriceInfos) : new List<PriceInfo>();
            // A null or whitespace-only summary becomes empty; any other summary is trimmed.
            Summary = string.IsNullOrWhiteSpace(BookInfo.Summary) ? string.Empty : BookInfo.Summary.Trim();
            // The price is the entry matching the currency, otherwise the first entry, and null
            // for free books. With "EUR" and prices [USD, EUR], EUR is chosen. With only [USD],
            // USD is chosen. With an empty list the price is null.
            Price = !BookInfo.IsFree ? PriceList?.FirstOrDefault(x => x.CurrencyType == currencySelected) ?? PriceList?.FirstOrDefault() : null;

            // Authors and Subjects are enumerated directly, so a null in either makes construction
            // throw.
            Authors = new ObservableCollection<PersonViewModel>(BookInfo.Authors.Select(x => new PersonViewModel
            {
                FirstName = x.FirstName,
                LastName = x.LastName,
                Id = x.Id
            }));
            // Each subject string serves as both the Key and the DisplayText of its category.
            Categories = new ObservableCollection<BookCategory>(bookInfo.Subjects.Select(x => new BookCategory
            {
                Key = x,
                DisplayText = x
            }));

        }

        /// <summary>
        /// This overload leaves Price null; only the currency-aware constructor or a later
        /// assignment sets it.
        /// </summary>
        public BookStoreItemViewModel(BookInfo bookInfo)
        {
            BookInfo = bookInfo;
            PriceList = BookInfo.PriceInfos != null ?
                new List<PriceInfo>(BookInfo.PriceInfos) : new List<PriceInfo>();
            Summary = string.IsNullOrWhiteSpace(BookInfo.Summary) ? string.Empty : BookInfo.Summary.Trim();

            Authors = new ObservableCollection<PersonViewModel>(BookInfo.Authors.Select(x => new PersonViewModel
            {
                FirstName = x.FirstName,
                LastName = x.LastName,
                Id = x.Id
            }));
            Categories = new ObservableCollection<BookCategory>(bookInfo.Subjects.Select(x => new BookCategory
            {
                Key = x,
                DisplayText = x
            }));
        }

        public IList<PersonViewModel> Authors { get; set; }

        public string BookFileUri => BookInfo.BookFileUri;

        public BookInfo BookInfo { get; set; }
        public IList<BookCategory> Categories { set; get; }
        public string CoverImageFileUri => BookInfo.CoverImageFileUri;

        public DateTime CreatedDate => BookInfo.CreatedDate;

        public bool ForceLandscapeMode => BookInfo.ForceLandscapeMode;

        public string Id => BookInfo.Id;

        /// <summary>
        /// The value starts false and is never set during construction; changes raise a
        /// notification for bound views.
        /// </summary>
        public bool IsAlreadyDownloaded
        {
            get => isAlreadyDownloaded;
            set => SetProperty(ref isAlreadyDownloaded, value);
        }

        public bool IsFree => BookInfo.IsFree;
        public string Language => BookInfo.Language;

        /// <summary>
        /// Price raises a change notification, so it can be replaced after construction and bound
        /// views update.
        /// </summary>
        public PriceInfo Price
        {
            get => price;
            set => SetProperty(ref price, value);
        }
        public List<PriceInfo> PriceList { get; set; }
        public string PublishedDate => BookInfo.PublishedDate;

        public string Publisher => BookInfo.Publisher;

        public string SubTitle => BookInfo.SubTitle;

        public string Summary { get; set; }

        public string Title => BookInfo.Title;

        public BookType Type => BookInfo.BookType;
    }
}
