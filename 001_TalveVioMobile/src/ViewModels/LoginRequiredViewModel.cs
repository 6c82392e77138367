/*
 * Closes this popup and then opens the sign-in page, reporting a failed navigation to crash
 * reporting.
 */
using TalveVio.Mobile.Services;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// The popup that asks the user to sign in first: it closes and opens the sign-in page, or just
    /// closes.
    /// </summary>
    public class LoginRequiredViewModel : ViewModelBase
    {
        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private ICommand goToLoginCommand;

        public LoginRequiredViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
        }

        public ICommand GoToLoginCommand => goToLoginCommand ?? (goToLoginCommand = new Command(async () => await GoToLoginAsync()));

        private async Task GoToLoginAsync()
        {
            // The popup is dismissed first, so the sign-in page is opened from the page beneath
            // it.
            await navigationService.GoBackAsync();
            var result = await navigationService.NavigateAsync(nameof(NavigationPath.SignInView));
            // Prism returns navigation failures as a result instead of throwing. Only a failure
            // that carries an exception is reported; other failures are dropped.
            if (!result.Success && result.Exception != null)
            {
                await crashReportingService.TrackErrorAsync(result.Exception);
            }
        }
    }
}
