using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Setting;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// The settings page: sign in or out, the account pages, the local cache, the help and legal
    /// links, and the update notice.
    /// </summary>
    public class SettingViewModel : ViewModelBase, INavigationAware
    {
        private readonly IAppConfig appConfig;
        private readonly IAuthenticationService authService;
        private readonly ICrashReportingService crashReportingService;
        private readonly ILocalCacheService localCacheService;
        private readonly INavigationService navigationService;
        private readonly ISettingService settingService;
        private readonly IUserDialogs userDialogs;
        private bool isLatestVersionInstalled = true;
        private bool isUserLoggedIn;
        private string localCacheSize;

        public SettingViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            IAuthenticationService authService, ILocalCacheService localCacheService, ISettingService settingService, IAppConfig appConfig, IUserDialogs userDialogs)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.authService = authService;
            this.localCacheService = localCacheService;
            this.settingService = settingService;
            this.appConfig = appConfig;
            this.userDialogs = userDialogs;

            SignInCommand = new DelegateCommand(async () => await navigationService.NavigateAsync(nameof(NavigationPath.SignInView)));
            EditProfileCommand = new DelegateCommand(async () => await navigationService.NavigateAsync(nameof(NavigationPath.UserProfileView)));
            DeleteAccountCommand = new DelegateCommand(async () => await navigationService.NavigateAsync(nameof(NavigationPath.DeleteAccountView)));
            SignOutCommand = new DelegateCommand(async () => await SignOutAsync());
            DeleteLocalCahceCommand = new DelegateCommand(async () => await DeleteLocalCacheAsync());
            ShowHelpCommand = new DelegateCommand(async () => await OpenLinkAsync(settingService.HelpPageUrl));
            ShowAboutUsCommand = new DelegateCommand(async () => await OpenLinkAsync(GlobalSetting.AppAboutUsUri));
            ShowToSCommand = new DelegateCommand(async () => await OpenLinkAsync(settingService.TermsOfServiceUrl));
            ShowPolicyCommand = new DelegateCommand(async () => await OpenLinkAsync(GlobalSetting.AppPolicyUri));
            ContactUsCommand = new DelegateCommand(async () => await OpenLinkAsync("mailto:" + settingService.GeneralContactUsEmail));
            GoToStoreCommand = new DelegateCommand(async () => await Launcher.OpenAsync(AppUpdate.StorePage));
            GotoLinkCommand = new DelegateCommand<string>(async link => await OpenLinkAsync(link));
        }

        public string ApplicationVersion => AppInfo.VersionString;

        public ICommand ContactUsCommand { get; }

        public string CopyrightText => AppResources.app_copyright_text;

        public ICommand DeleteAccountCommand { get; }

        public ICommand DeleteLocalCahceCommand { get; }

        public ICommand EditProfileCommand { get; }

        public ICommand GoToStoreCommand { get; }

        public ICommand GotoLinkCommand { get; }

        public bool IsLatestVersionInstalled
        {
            get => isLatestVersionInstalled;
            set => SetProperty(ref isLatestVersionInstalled, value);
        }

        public bool IsUserLoggedIn
        {
            get => isUserLoggedIn;
            set => SetProperty(ref isUserLoggedIn, value);
        }

        public string LocalCacheSize
        {
            get => localCacheSize;
            set => SetProperty(ref localCacheSize, value);
        }

        public ICommand ShowAboutUsCommand { get; }

        public ICommand ShowHelpCommand { get; }

        public ICommand ShowPolicyCommand { get; }

        public ICommand ShowToSCommand { get; }

        public ICommand SignInCommand { get; }

        public ICommand SignOutCommand { get; }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Refreshed on every arrival, so coming back from sign-in or profile pages shows the
        /// current state.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            IsUserLoggedIn = authService.CheckLoginStatus();
            await RefreshCacheSizeAsync();
            try
            {
                IsLatestVersionInstalled = !await AppUpdate.IsUpdateAvailableAsync(appConfig);
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }
        }

        private async Task DeleteLocalCacheAsync()
        {
            if (await userDialogs.ConfirmAsync(AppResources.setting_cahe_delete_confirm_message, AppResources.setting_cache_delete_confirm_title,
                AppResources.setting_cache_delete_confirm_yes, AppResources.setting_cache_delete_confirm_cancel))
            {
                await localCacheService.ClearAllLocalCacheAsync();
                await RefreshCacheSizeAsync();
            }
        }

        private async Task OpenLinkAsync(string link)
        {
            if (!string.IsNullOrWhiteSpace(link))
            {
                await Launcher.OpenAsync(new Uri(link));
            }
        }

        private async Task RefreshCacheSizeAsync()
        {
            var bytes = await localCacheService.GetLocalCacheSizeAsync();
            LocalCacheSize = $"{bytes / (1024.0 * 1024.0):0.#} MB";
        }

        /// <summary>
        /// The server sign-out, then the local tokens, then everyone who shows the user's data is
        /// told, so the shelf and the store forget the user.
        /// </summary>
        private async Task SignOutAsync()
        {
            if (!await userDialogs.ConfirmAsync(AppResources.setting_logout_confirm_message, AppResources.setting_logout_confirm_title,
                AppResources.setting_logout_Ok_label, AppResources.setting_logout_cancel_label))
            {
                return;
            }
            using (userDialogs.Loading(AppResources.setting_logging_out_message))
            {
                await authService.LogoutAsync();
            }
            IsUserLoggedIn = authService.CheckLoginStatus();
            MessagingCenter.Send<ViewModelBase>(this, MessengerKeys.UserLoggedOut);
        }
    }
}
