/*
 * Loads an author's profile for display and, when the signed-in user turns out to be that author,
 * a sales report for each of their books. OnNavigatedTo drives the load: it reads the author
 * passed under "selectedAuthor", fetches the full profile, asks the server which author the user
 * is, and fills BookSalesReport. IsBusy, which GotoLoginAsync also reads, is raised for the load
 * and lowered when it ends. OpenEBookCommand sends a tapped book to the shelf detail page when the
 * book is on the user's shelf and the user is signed in, and to the store's book detail page
 * otherwise.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.ObjectModel;

namespace TalveVio.Mobile.ViewModels
{
    using Acr.UserDialogs;
    using TalveVio.Mobile.Models;
    using TalveVio.Mobile.Services;
    using TalveVio.Mobile.Services.Remote;
    using TalveVio.Mobile.ViewModels.Authors;
    using Prism.Navigation;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using AppResources = Resx.AppResources;

    public class AuthorProfileViewModel : ViewModelBase, INavigationAware
    {
        #region Fields
        private readonly IAnalyticsService analyticsService;
        private readonly IAuthorProfileService authorProfileService;
        private readonly IAuthenticationService authService;
        private readonly ICrashReportingService crashReportingService;
        private readonly IEBookShelfRepositoryService bookShelfRepoService;
        private readonly INavigationService navigationService;
        private readonly ISettingService settingService;
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// True only once the signed-in user's author id has matched the shown author's id; the
        /// sales report is fetched only when it is true.
        /// </summary>
        private bool isLoggedInUserCurrentAuthor;
        private bool isUserLoggedIn;
        private IAsyncCommand<object> openEbookCommand;
        private AuthorProfileItemViewModel profile;
        private int selectedTabIndex;
        #endregion End of Fields

        public AuthorProfileViewModel(
            ISettingService settingService,
            IAnalyticsService analyticsService,
            ICrashReportingService crashReportingService,
            IAuthorProfileService authorProfileService,
            INavigationService navigationService,
            IAuthenticationService authService,
            IEBookShelfRepositoryService bookShelfRepoService,
            IUserDialogs userDialogs)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.settingService = settingService;
            this.analyticsService = analyticsService;
            this.crashReportingService = crashReportingService;
            this.authorProfileService = authorProfileService;
            this.navigationService = navigationService;
            this.authService = authService;
            this.bookShelfRepoService = bookShelfRepoService;
            this.userDialogs = userDialogs;

            IsLoggedInUserCurrentAuthor = false;
            // An ObservableCollection, so reports added later in OnNavigatedTo reach bound views
            // without the list being replaced.
            BookSalesReport = new ObservableCollection<SalesReportViewModel>();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the BookSalesReport
        /// </summary>
        public IList<SalesReportViewModel> BookSalesReport { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is logged in user is the same author where a book belongs to.
        /// </summary>
        public bool IsLoggedInUserCurrentAuthor
        {
            get => isLoggedInUserCurrentAuthor;
            set => SetProperty(ref isLoggedInUserCurrentAuthor, value);
        }

        /// <summary>
        /// Gets or sets a value isUser IsUserLoggedIn property value
        /// </summary>
        public bool IsUserLoggedIn
        {
            get => isUserLoggedIn;
            set => SetProperty(ref isUserLoggedIn, value);
        }

        /// <summary>
        /// Created on first read and reused after that; with allowsMultipleExecutions false, a
        /// repeat tap while a navigation is running does not start a second one.
        /// </summary>
        public IAsyncCommand<object> OpenEBookCommand =>
            openEbookCommand ?? (openEbookCommand = new AsyncCommand<object>(ebook => OpenEBookAsync(ebook), allowsMultipleExecutions: false));

        public AuthorProfileItemViewModel Profile
        {
            get => profile;
            set => SetProperty(ref profile, value);
        }

        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            set => SetProperty(ref selectedTabIndex, value);
        }
        #endregion End of properties

        #region Navigation Methods
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// async void, so the caller does not wait for the load; the service calls inside the try
        /// block have their errors handled there.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // This is to ensure ViewModel initialization happens only once
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                IsBusy = false;
                return;
            }

            // A missing parameter set is reported as an error, and nothing on the page is loaded
            // or changed.
            if (parameters == null)
            {
                await crashReportingService.TrackErrorAsync(new Exception("Parameter is null while navigating to AuthorProfile."));
                return;
            }

            IsBusy = true;
            // Read before the load so the author check below knows whether to ask the server.
            IsUserLoggedIn = authService.CheckLoginStatus();

            var author = parameters?.GetValue<AuthorProfileItemViewModel>("selectedAuthor");
            if (author != null)
            {
                try
                {
                    // The awaits resume on the UI thread, so the bound profile and sales report
                    // change there.
                    var authorProfileDetail = await authorProfileService
                        .GetAuthorProfileByIdAsync(author.Id);

                    // A null answer keeps the summary passed in by the previous page as the
                    // profile.
                    if (authorProfileDetail != null)
                    {
                        Profile = new AuthorProfileItemViewModel(authorProfileDetail);
                    }
                    else
                    {
                        Profile = author;
                    }

                    if (IsUserLoggedIn)
                    {
                        //Check if user is same author
                        var currentAuthorId = await authorProfileService.GetAuthorIdForLoggedInUser();

                        // With a blank id nothing is stored, and IsLoggedInUserCurrentAuthor keeps
                        // its earlier value, which the constructor sets to false.
                        if (!string.IsNullOrWhiteSpace(currentAuthorId))
                        {
                            // Keeps the id in the setting service under authorIdForLoggedInUser.
                            settingService["authorIdForLoggedInUser"] = currentAuthorId;
                            // The comparison ignores case, so ids "ab12" and "AB12" count as the
                            // same author.
                            IsLoggedInUserCurrentAuthor = string.Equals(currentAuthorId, author.Id, StringComparison.OrdinalIgnoreCase);

                            if (IsLoggedInUserCurrentAuthor)
                            {
                                //Grab sales report
                                var bookIds = Profile.BooksByAuthor.Select(x => x.Id).ToArray();

                                var report = await authorProfileService
                                    .GetSalesReportforAuthor(author.Id, bookIds);

                                // A null or empty report leaves BookSalesReport unchanged.
                                if (report != null && report.Any())
                                {
                                    foreach (var r in report)
                                    {
                                        var reportViewModel = new SalesReportViewModel(r);
                                        // First throws when no book in the profile has the
                                        // report's BookId; the general catch below then logs it,
                                        // shows the message and goes back.
                                        reportViewModel.BookDetail = Profile.BooksByAuthor.Where(x => x.Id == reportViewModel.BookId).First();
                                        BookSalesReport.Add(reportViewModel);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (WebServiceAuthenticationException)
                {
                    // An authentication failure marks the user as signed out and, the load being
                    // over, opens the sign-in page. The sign-in step runs on the main thread.
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        IsUserLoggedIn = false;
                        // IsBusy is cleared first because GotoLoginAsync returns at once while it
                        // is set.
                        IsBusy = false;
                        await GotoLoginAsync();
                    });
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and shown to the user, and then the page is
                    // popped.
                    await crashReportingService.TrackErrorAsync(ex);
                    await ShowMessage(AppResources.author_profile_load_error, null, "TalveVio", "Ok");
                    await MainThread.InvokeOnMainThreadAsync(async () => await navigationService.GoBackAsync());
                }
                finally
                {
                    // This also runs after either catch, so the busy flag clears whatever the
                    // outcome.
                    IsBusy = false;
                }
            }
            else
            {
                // A parameter set without an author is tracked as an analytics event rather than
                // as an error, then handled like a load failure.
                await analyticsService.TrackEventAsync("empty_author_profile_passed");
                await ShowMessage(AppResources.author_profile_load_error, null, "TalveVio", "Ok");
                await MainThread.InvokeOnMainThreadAsync(async () => await navigationService.GoBackAsync());
            }

            // Covers the no-author branch, which has no finally block of its own.
            IsBusy = false;
        }

        private async Task GotoLoginAsync()
        {
            // Returns without navigating while any busy operation is marked, so callers must clear
            // IsBusy before calling.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            await navigationService.NavigateAsync(nameof(Views.Account.SignInView));

            IsBusy = false;
        }

        private async Task OpenEBookAsync(object item)
        {
            // Anything other than a BookStoreItemViewModel, null included, is ignored.
            var selectedBook = item as BookStoreItemViewModel;
            if (selectedBook != null)
            {
                // Check if Book already exists in userShelf
                if (await bookShelfRepoService.CheckBookExistsInShelfAsync(selectedBook.Id) && IsUserLoggedIn)
                {
                    // Book already exists in userShelf
                    var navParameters = new NavigationParameters
                    {
                        { "selectedBook", selectedBook.Id },
                    };

                    // The shelf page receives only the book id.
                    await navigationService.NavigateAsync("ShelfDetail", navParameters);
                }
                else
                {
                    // Navigate Book is not in Shelf
                    var navParameters = new NavigationParameters
                    {
                        { "selectedBook", selectedBook },
                    };
                    // The store page receives the whole item rather than its id.
                    await navigationService.NavigateAsync("BookDetail", navParameters);
                }
            }
        }
        #endregion End of Navigation methods
    }
}
