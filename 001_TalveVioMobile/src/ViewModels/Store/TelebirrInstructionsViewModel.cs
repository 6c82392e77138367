/*
 * Prism dialog view model that only closes itself: each command raises RequestClose with a
 * DialogParameters holding a "pay" flag, and Prism passes those parameters back to whoever opened
 * the dialog. Nothing is kept between opening and closing, since both lifecycle hooks are empty.
 */
using TalveVio.Mobile.Services;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels.Store
{
    /// <summary>
    /// Explains paying with Telebirr. It closes with "pay" true to go on to Telebirr, or false to
    /// cancel.
    /// </summary>
    public class TelebirrInstructionsViewModel : ViewModelBase, IDialogAware
    {
        private ICommand cancelTeleBirrPayCommand;
        private ICommand closeInstructionsCommand;

        public TelebirrInstructionsViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportingService, analyticsService, navigationService)
        {
        }

        /// <summary>
        /// Prism's dialog service subscribes to this when it shows the dialog; until then the
        /// null-conditional Invoke makes either command do nothing.
        /// </summary>
        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Built on first read and then cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand CancelTeleBirrPayCommand => cancelTeleBirrPayCommand ??
            (cancelTeleBirrPayCommand = new Command(() => RequestClose?.Invoke(new DialogParameters { { "pay", false } })));

        public ICommand CloseInstructionsCommand => closeInstructionsCommand ??
            (closeInstructionsCommand = new Command(() => RequestClose?.Invoke(new DialogParameters { { "pay", true } })));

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
    }
}
