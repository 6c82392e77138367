// Stand-in for Xamarin.CommunityToolkit.ObjectModel.AsyncCommand<T> (not the real library): the
// command parameter (e.g. a list item) is handed to the Task as T.
using System;
using System.Threading.Tasks;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class AsyncCommand<T> : IAsyncCommand<T>
    {
        private readonly Func<T, Task> execute;
        private readonly CommandExecutions executions;

        /// <summary>
        /// Takes no canExecute or onException arguments, unlike the toolkit's AsyncCommand&lt;T&gt;
        /// constructor, so CanExecute here depends only on executions.CanStart.
        /// </summary>
        public AsyncCommand(Func<T, Task> execute, bool allowsMultipleExecutions = true)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.executions = new CommandExecutions(allowsMultipleExecutions, RaiseCanExecuteChanged);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => executions.CanStart;

        public async void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            if (parameter is T value)
            {
                await ExecuteAsync(value);
            }
            else if (parameter == null && default(T) == null)
            {
                await ExecuteAsync(default);
            }
            else
            {
                throw new ArgumentException($"The command parameter must be of type {typeof(T)}.", nameof(parameter));
            }
        }

        private Task ExecuteAsync(T parameter) => executions.RunAsync(() => execute(parameter));

        public void RaiseCanExecuteChanged() => CommandExecutions.Raise(this, CanExecuteChanged);
    }
}
