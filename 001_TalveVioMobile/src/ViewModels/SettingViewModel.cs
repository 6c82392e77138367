/*
 * Gathers account, cache and version information for the settings page and handles its commands.
 * Navigation commands push the sign-in, profile and delete-account pages. Link commands open mail
 * or web addresses through the system launcher. Clearing the cache and signing out first ask for
 * confirmation through a user dialog. Login state, cache size and whether an update exists are
 * read again on every arrival. Signing out ends with a MessagingCenter message for any listeners.
 */
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Setting;
using Acr.UserDialogs;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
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
        private ICommand contactUsCommand;
        private ICommand deleteAccountCommand;
        private ICommand deleteLocalCahceCommand;
        private ICommand editProfileCommand;
        private ICommand goToStoreCommand;
        private ICommand gotoLinkCommand;
        /// <summary>
        /// Starts true, so the update notice stays hidden until a check finds a newer version. It
        /// also stays hidden when the first check fails.
        /// </summary>
        private bool isLatestVersionInstalled = true;
        private bool isUserLoggedIn;
        private string localCacheSize;
        private ICommand showAboutUsCommand;
        private ICommand showHelpCommand;
        private ICommand showPolicyCommand;
        private ICommand showToSCommand;
        private ICommand signInCommand;
        private ICommand signOutCommand;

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
        }

        /// <summary>
        /// The installed app's version string, as reported by Xamarin.Essentials.
        /// </summary>
        public string ApplicationVersion => AppInfo.VersionString;

        public ICommand ContactUsCommand => contactUsCommand ??
            (contactUsCommand = new Command(async () => await OpenLinkAsync("mailto:" + settingService.GeneralContactUsEmail)));

        public string CopyrightText => AppResources.app_copyright_text;

        public ICommand DeleteAccountCommand => deleteAccountCommand ??
            (deleteAccountCommand = new Command(async () => await navigationService.NavigateAsync(nameof(NavigationPath.DeleteAccountView))));

        public ICommand DeleteLocalCahceCommand => deleteLocalCahceCommand ?? (deleteLocalCahceCommand = new Command(async () => await DeleteLocalCacheAsync()));

        public ICommand EditProfileCommand => editProfileCommand ??
            (editProfileCommand = new Command(async () => await navigationService.NavigateAsync(nameof(NavigationPath.UserProfileView))));

        /// <summary>
        /// Opens the app's store page, where the update can be installed.
        /// </summary>
        public ICommand GoToStoreCommand => goToStoreCommand ?? (goToStoreCommand = new Command(async () => await Launcher.OpenAsync(AppUpdate.StorePage)));

        public ICommand GotoLinkCommand => gotoLinkCommand ?? (gotoLinkCommand = new Command<string>(async link => await OpenLinkAsync(link)));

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

        public ICommand ShowAboutUsCommand => showAboutUsCommand ?? (showAboutUsCommand = new Command(async () => await OpenLinkAsync(GlobalSetting.AppAboutUsUri)));

        public ICommand ShowHelpCommand => showHelpCommand ?? (showHelpCommand = new Command(async () => await OpenLinkAsync(settingService.HelpPageUrl)));

        public ICommand ShowPolicyCommand => showPolicyCommand ?? (showPolicyCommand = new Command(async () => await OpenLinkAsync(GlobalSetting.AppPolicyUri)));

        public ICommand ShowToSCommand => showToSCommand ?? (showToSCommand = new Command(async () => await OpenLinkAsync(settingService.TermsOfServiceUrl)));

        public ICommand SignInCommand => signInCommand ??
            (signInCommand = new Command(async () => await navigationService.NavigateAsync(nameof(NavigationPath.SignInView))));

        public ICommand SignOutCommand => signOutCommand ?? (signOutCommand = new Command(async () => await SignOutAsync()));

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Refreshed on every arrival, so coming back from sign-in or profile pages shows the
        /// current state.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Read before the awaits, so the sign-in state shows even while the cache size is
            // still loading.
            IsUserLoggedIn = authService.CheckLoginStatus();
            await RefreshCacheSizeAsync();
            try
            {
                // True only when the check succeeds and finds no update. On an exception, the
                // property keeps its last value.
                IsLatestVersionInstalled = !await AppUpdate.IsUpdateAvailableAsync(appConfig);
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }
        }

        private async Task DeleteLocalCacheAsync()
        {
            // The cache is cleared only when the user confirms. The size shown is read again
            // afterwards.
            if (await userDialogs.ConfirmAsync(AppResources.setting_cahe_delete_confirm_message, AppResources.setting_cache_delete_confirm_title,
                AppResources.setting_cache_delete_confirm_yes, AppResources.setting_cache_delete_confirm_cancel))
            {
                await localCacheService.ClearAllLocalCacheAsync();
                await RefreshCacheSizeAsync();
            }
        }

        private async Task OpenLinkAsync(string link)
        {
            // Blank links are ignored. Others go through new Uri, which throws for a string that
            // is not an absolute URI.
            if (!string.IsNullOrWhiteSpace(link))
            {
                await Launcher.OpenAsync(new Uri(link));
            }
        }

        private async Task RefreshCacheSizeAsync()
        {
            var bytes = await localCacheService.GetLocalCacheSizeAsync();
            // Converts bytes to megabytes of 1024 × 1024 with one optional decimal. For example,
            // 5,767,168 bytes gives "5.5 MB", and 1,048,576 gives "1 MB".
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
            // Disposing the handle hides the loading indicator, even when LogoutAsync throws.
            using (userDialogs.Loading(AppResources.setting_logging_out_message))
            {
                await authService.LogoutAsync();
            }
            // Read back from the service instead of set to false, so the page shows whatever state
            // the logout left.
            IsUserLoggedIn = authService.CheckLoginStatus();
            // Sent only after a confirmed logout call has finished without throwing.
            MessagingCenter.Send<ViewModelBase>(this, MessengerKeys.UserLoggedOut);
        }
    }
}
