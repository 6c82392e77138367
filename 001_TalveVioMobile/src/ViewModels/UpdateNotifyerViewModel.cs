/*
 * View model for the update prompt: its one command opens AppUpdate.StorePage with
 * Xamarin.Essentials Launcher and reports any failure instead of throwing it.
 */
using TalveVio.Mobile.Services;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// The popup that tells of a newer app version: it opens the app's store page, or closes
    /// until later.
    /// </summary>
    public class UpdateNotifyerViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept as well as being passed to the base, so the catch in GoToStoreAsync can report
        /// errors.
        /// </summary>
        private readonly ICrashReportingService crashReportingService;
        private ICommand goToStoreCommand;

        public UpdateNotifyerViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
        }

        /// <summary>
        /// The async lambda runs fire-and-forget and returns at its first await, which is why
        /// GoToStoreAsync catches everything itself rather than letting an exception escape the
        /// command.
        /// </summary>
        public ICommand GoToStoreCommand => goToStoreCommand ?? (goToStoreCommand = new Command(async () => await GoToStoreAsync()));

        private async Task GoToStoreAsync()
        {
            try
            {
                await Launcher.OpenAsync(AppUpdate.StorePage);
            }
            catch (Exception ex)
            {
                // The error is reported and then swallowed, so a failed launch leaves the tap with
                // no visible result.
                await crashReportingService.TrackErrorAsync(ex);
            }
        }
    }
}
