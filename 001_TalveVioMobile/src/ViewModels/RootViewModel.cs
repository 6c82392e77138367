/*
 * Runs one update check per instance of this view model, when the page's load command first fires.
 * If AppUpdate reports a newer version from the remote app config, it opens the update notice
 * page. A failed check is only reported to crash reporting and never shown to the user.
 */
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote.Setting;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// The tabbed root page. When it first loads, it tells the user if the app config names a
    /// newer app version than the one installed.
    /// </summary>
    public class RootViewModel : ViewModelBase
    {
        private readonly IAppConfig appConfig;
        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private bool isUpdateChecked;
        private ICommand pageLoadCommand;

        public RootViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService, IAppConfig appConfig)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.appConfig = appConfig;
        }

        /// <summary>
        /// Bound to the page's load. Later loads find isUpdateChecked set and do nothing.
        /// </summary>
        public ICommand PageLoadCommad => pageLoadCommand ??= new DelegateCommand(async () => await CheckForUpdateAsync());

        private async Task CheckForUpdateAsync()
        {
            if (isUpdateChecked)
            {
                return;
            }
            // Set before the await, so a load during the check also returns early, and a failed
            // check is never retried.
            isUpdateChecked = true;
            try
            {
                if (await AppUpdate.IsUpdateAvailableAsync(appConfig))
                {
                    await navigationService.NavigateAsync(nameof(NavigationPath.UpdateNotifyerView));
                }
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }
        }
    }
}
