/*
 * Has no members of its own and only passes the three services to ViewModelBase.
 */
using TalveVio.Mobile.Services;
using Prism.Navigation;

namespace TalveVio.Mobile.ViewModels
{
    public class ReaderHelpViewModel : ViewModelBase
    {
        public ReaderHelpViewModel(ICrashReportingService crashReportService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportService, analyticsService, navigationService)
        {
			
        }
    }
}
