using System;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using TalveVio.Mobile.Services;

namespace TalveVio.Mobile.ViewModels.Store
{
    /// <summary>
    /// Explains paying with Telebirr. It closes with "pay" true to go on to Telebirr, or false to
    /// cancel.
    /// </summary>
    public class TelebirrInstructionsViewModel : ViewModelBase, IDialogAware
    {
        public TelebirrInstructionsViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            CancelTeleBirrPayCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogParameters { { "pay", false } }));
            CloseInstructionsCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogParameters { { "pay", true } }));
        }

        public event Action<IDialogParameters> RequestClose;

        public ICommand CancelTeleBirrPayCommand { get; }

        public ICommand CloseInstructionsCommand { get; }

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
