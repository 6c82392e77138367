/*
 * Fills the popup's texts from navigation parameters on arrival. On leaving, it runs a callback
 * supplied by the caller once. The close command only navigates back, and that navigation is what
 * triggers the callback.
 */
using TalveVio.Mobile.Services;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Windows.Input;

namespace TalveVio.Mobile.ViewModels.Popups
{
    /// <summary>
    /// A message with one button that closes it. The title, text and button text come as the
    /// navigation parameters "title", "message" and "okButtonText"; "closed" is called on closing.
    /// </summary>
    public class MessagePopupViewModel : ViewModelBase, INavigationAware
    {
        private readonly INavigationService navigationService;
        private ICommand closePopupCommand;
        /// <summary>
        /// Held from arrival until leaving, then dropped.
        /// </summary>
        private Action closed;
        private string messageText;
        private string okButtonText;
        private string titleText;

        public MessagePopupViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.navigationService = navigationService;
        }

        public ICommand ClosePopupCommand => closePopupCommand ??= new DelegateCommand(async () => await ClosePopupAsync());

        public string MessageText
        {
            get => messageText;
            set => SetProperty(ref messageText, value);
        }

        public string OkButtonText
        {
            get => okButtonText;
            set => SetProperty(ref okButtonText, value);
        }

        public string TitleText
        {
            get => titleText;
            set => SetProperty(ref titleText, value);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Cleared before the call, so the callback runs at most once, even if OnNavigatedFrom
            // runs again, including from inside the callback.
            var whenClosed = closed;
            closed = null;
            whenClosed?.Invoke();
        }

        /// <summary>
        /// Virtual so the timed popup can start its timer after the texts are set here.
        /// </summary>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            TitleText = parameters.GetValue<string>("title");
            MessageText = parameters.GetValue<string>("message");
            OkButtonText = parameters.GetValue<string>("okButtonText");
            closed = parameters.GetValue<Action>("closed");
        }

        /// <summary>
        /// Protected so the timed popup closes through the same path and its callback still runs.
        /// </summary>
        protected async System.Threading.Tasks.Task ClosePopupAsync()
        {
            await navigationService.GoBackAsync();
        }
    }
}
