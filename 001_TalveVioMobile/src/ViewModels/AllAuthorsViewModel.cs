using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// Lists every author page by page: a refresh starts again from the first page, reaching the
    /// end of the list loads the next one, and a tapped author opens the author's profile.
    /// </summary>
    public class AllAuthorsViewModel : ViewModelBase
    {
        /// <summary>
        /// The store's authors tab pages the same way: 15 on phones, 28 elsewhere.
        /// </summary>
        private readonly uint authorsPageSize = (uint)((Device.Idiom == TargetIdiom.Phone) ? 15 : 28);
        private readonly IAuthorProfileService authorProfileService;
        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private uint authorsCurrentPage;
        private bool isOffline;
        private IAsyncCommand loadAuthorListCommand;
        private IAsyncCommand<object> openAuthorProfileCommand;
        private IAsyncCommand refreshAuthorListCommand;

        public AllAuthorsViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            IAuthorProfileService authorProfileService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.authorProfileService = authorProfileService;

            AllAuthors = new ObservableCollection<AuthorProfileItemViewModel>();
            IsOffline = Connectivity.NetworkAccess != NetworkAccess.Internet;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        public ObservableCollection<AuthorProfileItemViewModel> AllAuthors { get; }

        public bool IsOffline
        {
            get => isOffline;
            set => SetProperty(ref isOffline, value);
        }

        public IAsyncCommand LoadAuthorListCommand => loadAuthorListCommand ?? (loadAuthorListCommand = new AsyncCommand(() => LoadAuthorPageAsync(false)));

        public IAsyncCommand<object> OpenAuthorProfileCommand => openAuthorProfileCommand ?? (openAuthorProfileCommand = new AsyncCommand<object>(item => OpenAuthorProfileAsync(item), allowsMultipleExecutions: false));

        public IAsyncCommand RefreshAuthorListCommand => refreshAuthorListCommand ?? (refreshAuthorListCommand = new AsyncCommand(() => LoadAuthorPageAsync(true)));

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsOffline = e.NetworkAccess != NetworkAccess.Internet;
        }

        /// <summary>
        /// Loads the next page, or the first page again when refreshing. A page that comes back
        /// empty or fails leaves the list and the page count as they were, so the next call asks
        /// for the same page. A call while a load runs is ignored.
        /// </summary>
        private async Task LoadAuthorPageAsync(bool refresh)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            IsOffline = Connectivity.NetworkAccess != NetworkAccess.Internet;
            try
            {
                var page = refresh ? 1 : authorsCurrentPage + 1;
                var authors = (await authorProfileService.GetAllAuthorsAsync(page, authorsPageSize).ConfigureAwait(false))?.ToList();
                if (authors != null && authors.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        if (refresh)
                        {
                            AllAuthors.Clear();
                        }
                        foreach (var author in authors)
                        {
                            AllAuthors.Add(new AuthorProfileItemViewModel(author));
                        }
                        authorsCurrentPage = page;
                    });
                }
            }
            catch (Exception ex)
            {
                // Failures while offline are expected, so only errors raised online are reported.
                if (!IsOffline)
                {
                    await crashReportingService.TrackErrorAsync(ex, new Dictionary<string, string>
                    {
                        { "page", (refresh ? 1 : authorsCurrentPage + 1).ToString() }
                    });
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task OpenAuthorProfileAsync(object item)
        {
            if (item is AuthorProfileItemViewModel selectedAuthor)
            {
                var parameters = new NavigationParameters
                {
                    { "selectedAuthor", selectedAuthor }
                };
                await navigationService.NavigateAsync("AuthorProfile", parameters);
            }
        }
    }
}
