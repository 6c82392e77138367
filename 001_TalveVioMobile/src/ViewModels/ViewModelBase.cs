using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// Base of the page, popup and dialog view models: the busy flag, going back, and messages
    /// shown in the message popups.
    /// </summary>
    public class ViewModelBase : BindableBase
    {
        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private ICommand goBackCommand;
        private bool isBusy;

        protected ViewModelBase(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
        }

        public ICommand GoBackCommand => goBackCommand ??= new DelegateCommand(async () => await navigationService.GoBackAsync());

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        /// <summary>
        /// Shows a message with a button, and finishes, running the action, once it is closed.
        /// </summary>
        public Task ShowMessage(string message, Action action = null, string title = null, string cancel = null)
        {
            return ShowPopupAsync(nameof(NavigationPath.MessagePopup), message, action, title, cancel, 0);
        }

        /// <summary>
        /// Shows a message that closes by itself after the given seconds, then runs the action.
        /// </summary>
        public Task ShowDisappearingMessage(string message, int seconds, Action action = null, string title = null, string cancel = null)
        {
            return ShowPopupAsync(nameof(NavigationPath.TimedPopup), message, action, title, cancel, seconds);
        }

        private async Task ShowPopupAsync(string popup, string message, Action action, string title, string cancel, int seconds)
        {
            var closed = new TaskCompletionSource<bool>();
            var parameters = new NavigationParameters
            {
                { "title", title ?? AppResources.app_title_name },
                { "message", message },
                { "okButtonText", cancel ?? "Ok" },
                { "seconds", seconds },
                { "closed", new Action(() => closed.TrySetResult(true)) }
            };
            var result = await navigationService.NavigateAsync(popup, parameters);
            if (!result.Success)
            {
                await crashReportingService.TrackErrorAsync(result.Exception ?? new InvalidOperationException($"{popup} did not open."));
                return;
            }
            await closed.Task;
            action?.Invoke();
        }
    }
}
