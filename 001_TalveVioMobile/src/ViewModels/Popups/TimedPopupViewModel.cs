/*
 * Adds an automatic close to the message popup. After the base reads its parameters, a timer
 * navigates back once after the given number of seconds.
 */
using TalveVio.Mobile.Services;
using Prism.Navigation;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels.Popups
{
    /// <summary>
    /// A message that closes by itself after the navigation parameter "seconds".
    /// </summary>
    public class TimedPopupViewModel : MessagePopupViewModel
    {
        private bool isOpen;

        public TimedPopupViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportingService, analyticsService, navigationService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            isOpen = true;
            Device.StartTimer(System.TimeSpan.FromSeconds(parameters.GetValue<int>("seconds")), () =>
            {
                if (isOpen)
                {
                    isOpen = false;
                    // The timer callback is synchronous, so the close task is discarded rather
                    // than awaited.
                    _ = ClosePopupAsync();
                }
                // Returning false makes the timer fire only once.
                return false;
            });
        }
    }
}
