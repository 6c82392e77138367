// Stand-in for Prism (not the real library).
using System;

namespace Prism.Services.Dialogs
{
    public interface IDialogResult
    {
        Exception Exception { get; }

        /// <summary>
        /// What the dialog closed with; never null.
        /// </summary>
        IDialogParameters Parameters { get; }
    }
}
