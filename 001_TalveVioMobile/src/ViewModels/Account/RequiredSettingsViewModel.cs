using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels.Account
{
    /// <summary>
    /// The first-run page: the user's country sets the "currency" setting (ETB in Ethiopia, USD
    /// elsewhere), and skipping sets USD, so the page is not shown again. Then the app starts, and
    /// a user who signed in here is announced to its pages.
    /// </summary>
    public class RequiredSettingsViewModel : ViewModelBase, INavigationAware
    {
        private const string EthiopiaCode = "ET";

        private readonly IAuthenticationService authService;
        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private readonly ISettingService settingService;
        private ICommand gotoLoginPageCommand;
        private ICommand openCountrySelectorCommand;
        private CountryModel selectedCountry;
        private ICommand skipCountrySelectCommand;
        private ICommand submitMissingSettingsCommand;

        public RequiredSettingsViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            ISettingService settingService, IAuthenticationService authService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.authService = authService;
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.settingService = settingService;
        }

        public ICommand GotoLoginPageCommand => gotoLoginPageCommand ??
            (gotoLoginPageCommand = new Command(async () => await navigationService.NavigateAsync(nameof(NavigationPath.SignInView))));

        public ICommand OpenCountrySelectorCommand => openCountrySelectorCommand ??
            (openCountrySelectorCommand = new Command(async () => await navigationService.NavigateAsync(nameof(NavigationPath.CountrySelector))));

        public CountryModel SelectedCountry
        {
            get => selectedCountry;
            set => SetProperty(ref selectedCountry, value);
        }

        public ICommand SkipCountrySelectCommand => skipCountrySelectCommand ?? (skipCountrySelectCommand = new Command(async () => await SaveCurrencyAsync("USD")));

        public ICommand SubmitMissingSettingsCommand => submitMissingSettingsCommand ??
            (submitMissingSettingsCommand = new Command(async () => await SaveCurrencyAsync(SelectedCountry?.Code == EthiopiaCode ? "ETB" : "USD")));

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// The country selector brings the chosen country back as "selectedCountry".
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("selectedCountry"))
            {
                SelectedCountry = parameters.GetValue<CountryModel>("selectedCountry");
            }
        }

        private async Task SaveCurrencyAsync(string currency)
        {
            settingService["currency"] = currency;
            var result = await navigationService.NavigateAsync("/NavigationPage/Root");
            if (!result.Success && result.Exception != null)
            {
                await crashReportingService.TrackErrorAsync(result.Exception);
            }
            else if (result.Success && authService.CheckLoginStatus())
            {
                // A sign-in from this page came before the root's pages, the shelf among them,
                // were there to hear of it.
                MessagingCenter.Send<ViewModelBase>(this, MessengerKeys.UserLoggedIn);
            }
        }
    }
}
