// Stand-in for Prism (not the real library).
using System;

namespace Prism.Services.Dialogs
{
    public class DialogResult : IDialogResult
    {
        public Exception Exception { get; set; }

        public IDialogParameters Parameters { get; set; }
    }
}
