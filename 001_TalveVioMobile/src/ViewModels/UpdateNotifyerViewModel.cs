using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using TalveVio.Mobile.Services;
using Xamarin.Essentials;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// The popup that tells of a newer app version: it opens the app's store page, or closes
    /// until later.
    /// </summary>
    public class UpdateNotifyerViewModel : ViewModelBase
    {
        private readonly ICrashReportingService crashReportingService;

        public UpdateNotifyerViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;

            GoToStoreCommand = new DelegateCommand(async () => await GoToStoreAsync());
        }

        public ICommand GoToStoreCommand { get; }

        private async Task GoToStoreAsync()
        {
            try
            {
                await Launcher.OpenAsync(AppUpdate.StorePage);
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }
        }
    }
}
