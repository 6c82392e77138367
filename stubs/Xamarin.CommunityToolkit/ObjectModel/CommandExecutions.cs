// Stand-in for Xamarin.CommunityToolkit's async commands (not the real library): counts the
// running executions of a command. A command that does not allow multiple executions can't
// execute while one runs; its CanExecuteChanged is raised when that starts and ends.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    internal sealed class CommandExecutions
    {
        private readonly bool allowsMultipleExecutions;
        private readonly Action raiseCanExecuteChanged;
        private int running;

        public CommandExecutions(bool allowsMultipleExecutions, Action raiseCanExecuteChanged)
        {
            this.allowsMultipleExecutions = allowsMultipleExecutions;
            this.raiseCanExecuteChanged = raiseCanExecuteChanged;
        }

        public bool CanStart => allowsMultipleExecutions || Volatile.Read(ref running) == 0;

        public async Task RunAsync(Func<Task> execute)
        {
            if (Interlocked.Increment(ref running) == 1 && !allowsMultipleExecutions)
            {
                raiseCanExecuteChanged();
            }
            try
            {
                await execute();
            }
            finally
            {
                if (Interlocked.Decrement(ref running) == 0 && !allowsMultipleExecutions)
                {
                    raiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Raises the event on the UI thread, where the bound views listen; before Forms.Init
        /// (no UI thread yet) it is raised at once.
        /// </summary>
        public static void Raise(object sender, EventHandler handler)
        {
            if (handler == null)
            {
                return;
            }
            if (IsOffUiThread())
            {
                Device.BeginInvokeOnMainThread(() => handler(sender, EventArgs.Empty));
            }
            else
            {
                handler(sender, EventArgs.Empty);
            }
        }

        private static bool IsOffUiThread()
        {
            try
            {
                return Device.IsInvokeRequired;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
