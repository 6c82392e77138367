// Stand-in for Acr.UserDialogs (not the real library): one dialog as it shows on the device
// screen. An alert stays until it is answered through UserDialogs.Instance.Answer.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public sealed class ShownDialog
    {
        internal ShownDialog(DialogKind kind, string title, string message, IReadOnlyList<string> buttons)
        {
            this.Kind = kind;
            this.Title = title;
            this.Message = message;
            this.Buttons = buttons;
        }

        public DialogKind Kind { get; }

        public string Title { get; }

        public string Message { get; }

        public IReadOnlyList<string> Buttons { get; }

        internal TaskCompletionSource<string> Answer { get; } = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
