// Stand-in for Prism (not the real library): the view model of a dialog.
using System;

namespace Prism.Services.Dialogs
{
    public interface IDialogAware
    {
        event Action<IDialogParameters> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }
}
