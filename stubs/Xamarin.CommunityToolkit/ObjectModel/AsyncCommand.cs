// Stand-in for Xamarin.CommunityToolkit.ObjectModel.AsyncCommand (not the real library): an
// ICommand running a Task; an exception thrown by it goes to the caller's context, as an
// unobserved async void would.
using System;
using System.Threading.Tasks;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class AsyncCommand : IAsyncCommand
    {
        private readonly Func<Task> execute;
        private readonly CommandExecutions executions;

        public AsyncCommand(Func<Task> execute, bool allowsMultipleExecutions = true)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.executions = new CommandExecutions(allowsMultipleExecutions, RaiseCanExecuteChanged);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => executions.CanStart;

        public async void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                await ExecuteAsync();
            }
        }

        private Task ExecuteAsync() => executions.RunAsync(execute);

        public void RaiseCanExecuteChanged() => CommandExecutions.Raise(this, CanExecuteChanged);
    }
}
