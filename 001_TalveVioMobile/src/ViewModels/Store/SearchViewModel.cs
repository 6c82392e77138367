using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels.Store
{
    /// <summary>
    /// Finds store books by a search term (the store's search bar passes it as "SearchTerm") and
    /// opens a found book as the other store lists do.
    /// </summary>
    public class SearchViewModel : ViewModelBase, INavigationAware
    {
        private readonly IAuthenticationService authService;
        private readonly IEBookShelfRepositoryService bookShelfRepoService;
        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private readonly ISearchService searchService;
        private readonly ISettingService settingService;
        private ObservableCollection<BookStoreItemViewModel> booksInStore;
        private IAsyncCommand closeSearchCommand;
        private bool isOpenEbookHandlerRunning;
        private IAsyncCommand<object> openEBookCommand;
        private IAsyncCommand searchCommand;
        private string searchText;

        public SearchViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            ISearchService searchService, IEBookShelfRepositoryService bookShelfRepoService, IAuthenticationService authService, ISettingService settingService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.searchService = searchService;
            this.bookShelfRepoService = bookShelfRepoService;
            this.authService = authService;
            this.settingService = settingService;

            BooksInStore = new ObservableCollection<BookStoreItemViewModel>();
        }

        public ObservableCollection<BookStoreItemViewModel> BooksInStore
        {
            get => booksInStore;
            set => SetProperty(ref booksInStore, value);
        }

        public IAsyncCommand CloseSearchCommand => closeSearchCommand ?? (closeSearchCommand = new AsyncCommand(CloseSearchAsync, allowsMultipleExecutions: false));

        public IAsyncCommand<object> OpenEBookCommand => openEBookCommand ?? (openEBookCommand = new AsyncCommand<object>(item => OpenEBookAsync(item)));

        public IAsyncCommand SearchCommand => searchCommand ?? (searchCommand = new AsyncCommand(SearchAsync));

        public string SearchText
        {
            get => searchText;
            set => SetProperty(ref searchText, value);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// A new visit searches for the term it was given; coming back from a book keeps the
        /// results.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters == null || parameters.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }

            SearchText = parameters.GetValue<string>("SearchTerm");
            await SearchAsync();
        }

        private async Task CloseSearchAsync()
        {
            await navigationService.GoBackAsync();
        }

        /// <summary>
        /// A book goes to the shelf detail only when it is on the shelf and the user is signed in;
        /// otherwise the store detail page gets the whole item. A second tap is ignored until the
        /// first navigation ends.
        /// </summary>
        private async Task OpenEBookAsync(object item)
        {
            if (isOpenEbookHandlerRunning || !(item is BookStoreItemViewModel selectedBook))
            {
                return;
            }

            isOpenEbookHandlerRunning = true;
            try
            {
                if (await bookShelfRepoService.CheckBookExistsInShelfAsync(selectedBook.Id) && authService.CheckLoginStatus())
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
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }
            finally
            {
                isOpenEbookHandlerRunning = false;
            }
        }

        /// <summary>
        /// Replaces the results with the books found for SearchText, priced in the user's currency
        /// ("USD" when none is set). A blank term searches nothing and keeps the results.
        /// </summary>
        private async Task SearchAsync()
        {
            var term = SearchText?.Trim();
            if (IsBusy || string.IsNullOrEmpty(term))
            {
                return;
            }

            IsBusy = true;
            try
            {
                var books = await searchService.SearchAsync(term).ConfigureAwait(false);
                var currency = settingService["currency"] as string ?? "USD";
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    BooksInStore.Clear();
                    foreach (var book in books ?? Enumerable.Empty<BookInfo>())
                    {
                        BooksInStore.Add(new BookStoreItemViewModel(book, currency));
                    }
                });
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex, new Dictionary<string, string>
                {
                    { "SearchTerm", term }
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
