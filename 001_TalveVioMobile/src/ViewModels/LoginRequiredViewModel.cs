using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using TalveVio.Mobile.Services;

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

        public LoginRequiredViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;

            GoToLoginCommand = new DelegateCommand(async () => await GoToLoginAsync());
        }

        public ICommand GoToLoginCommand { get; }

        private async Task GoToLoginAsync()
        {
            await navigationService.GoBackAsync();
            var result = await navigationService.NavigateAsync(nameof(NavigationPath.SignInView));
            if (!result.Success && result.Exception != null)
            {
                await crashReportingService.TrackErrorAsync(result.Exception);
            }
        }
    }
}
