// Stand-in for the Acr.UserDialogs implementation (not the real library): nothing is drawn, the
// open dialogs are kept in Shown (oldest first) for the device screen and the tests. An alert's
// task completes only when Answer is called with one of its buttons; a toast goes away after
// its duration; a loading indicator goes away on Dispose or HideLoading. Each is printed to the
// device log (stderr).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public sealed class UserDialogsImplementation : IUserDialogs
    {
        private const string DefaultCancelText = "Cancel";
        private const string DefaultOkText = "OK";
        private const string DefaultLoadingTitle = "Loading";
        private static readonly TimeSpan toastDuration = TimeSpan.FromSeconds(2.5);

        private readonly object gate = new object();
        private readonly List<ShownDialog> shown = new List<ShownDialog>();

        internal UserDialogsImplementation()
        {
        }

        /// <summary>The dialogs on the screen now, oldest first.</summary>
        public IReadOnlyList<ShownDialog> Shown
        {
            get
            {
                lock (gate)
                {
                    return shown.ToArray();
                }
            }
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            var dialog = new ShownDialog(DialogKind.Alert, title, message, new[] { okText ?? DefaultOkText });
            Show(dialog, $"alert: {Describe(dialog)}");
            return dialog.Answer.Task;
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            var dialog = new ShownDialog(DialogKind.Alert, title, message, new[] { okText ?? DefaultOkText, cancelText ?? DefaultCancelText });
            Show(dialog, $"confirm: {Describe(dialog)}");
            return await dialog.Answer.Task.ConfigureAwait(false) == dialog.Buttons[0];
        }

        public IDisposable Toast(string title)
        {
            var dialog = new ShownDialog(DialogKind.Toast, null, title, new string[0]);
            Show(dialog, $"toast: {title}");
            var toast = new DialogHandle(this, dialog);
            Task.Delay(toastDuration).ContinueWith(_ => toast.Dispose(), TaskScheduler.Default);
            return toast;
        }

        public IProgressDialog Loading(string title = null)
        {
            var dialog = new ShownDialog(DialogKind.Loading, title ?? DefaultLoadingTitle, null, new string[0]);
            Show(dialog, $"loading: {dialog.Title}");
            return new DialogHandle(this, dialog);
        }

        public void HideLoading()
        {
            foreach (var dialog in Shown.Where(d => d.Kind == DialogKind.Loading))
            {
                Hide(dialog);
            }
        }

        /// <summary>
        /// Answers the newest dialog that waits for an answer by pressing the button with this text
        /// (case does not matter), as a user on the device would.
        /// </summary>
        public void Answer(string buttonOrText)
        {
            ShownDialog dialog;
            string button;
            lock (gate)
            {
                dialog = shown.LastOrDefault(d => d.Kind == DialogKind.Alert);
                if (dialog == null)
                {
                    throw new InvalidOperationException("No dialog is waiting for an answer.");
                }
                button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, buttonOrText?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (button == null)
                {
                    throw new ArgumentException($"The dialog has no button '{buttonOrText}'; it has: {string.Join(", ", dialog.Buttons)}.", nameof(buttonOrText));
                }
                shown.Remove(dialog);
            }
            Log($"answered {Describe(dialog)} with {button}");
            dialog.Answer.TrySetResult(button);
        }

        internal void Hide(ShownDialog dialog)
        {
            lock (gate)
            {
                if (!shown.Remove(dialog))
                {
                    return;
                }
            }
            Log($"{dialog.Kind.ToString().ToLowerInvariant()} gone: {dialog.Title ?? dialog.Message}");
        }

        private void Show(ShownDialog dialog, string description)
        {
            lock (gate)
            {
                shown.Add(dialog);
            }
            Log(description);
        }

        private static string Describe(ShownDialog dialog)
        {
            var title = string.IsNullOrEmpty(dialog.Title) ? string.Empty : dialog.Title + ": ";
            return $"{title}{dialog.Message} [{string.Join(" | ", dialog.Buttons)}]";
        }

        private static void Log(string message) => Console.Error.WriteLine($"[UserDialogs] {message}");
    }
}
