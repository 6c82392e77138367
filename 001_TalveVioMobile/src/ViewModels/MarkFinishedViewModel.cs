/*
 * Backs a yes/no dialog opened through the Prism dialog service. Each of its two commands closes
 * the dialog by raising RequestClose with a single "REPLY" parameter: "NO" for cancel and "OK" for
 * marking the book complete. Opening parameters are ignored, and closing is always allowed.
 */
using Prism.Navigation;
using Prism.Services.Dialogs;
using TalveVio.Mobile.Services;
using System;
using System.Windows.Input;
using Prism.Common;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    internal class MarkFinishedViewModel : ViewModelBase, IDialogAware
    {
        public MarkFinishedViewModel(ICrashReportingService crashReportService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportService, analyticsService, navigationService)
        {
            
        }

        /// <summary>
        /// Subscribed by the dialog service; if nothing is subscribed, both commands do nothing
        /// because of the null-conditional invoke.
        /// </summary>
        public event Action<IDialogParameters> RequestClose;

        ICommand cancelCommand;
        /// <summary>
        /// Created on first read and then cached, so the view binds to one command instance.
        /// </summary>
        public ICommand CancelCommand =>
            cancelCommand ?? (cancelCommand = new Command(Cancel));

        ICommand markAsCompleteCommand;
        public ICommand MarkBookAsCompleteCommand =>
            markAsCompleteCommand ?? (markAsCompleteCommand = new Command(MarkBookAsComplete));

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        void Cancel()
        {
            RequestClose?.Invoke(new DialogParameters { { "REPLY", "NO" } });
        }

        void MarkBookAsComplete()
        {
            RequestClose?.Invoke(new DialogParameters { { "REPLY", "OK" } });
        }
    }
}
