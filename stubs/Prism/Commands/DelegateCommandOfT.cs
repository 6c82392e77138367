// Stand-in for Prism (not the real library).
using System;
using System.Linq.Expressions;

namespace Prism.Commands
{
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Func<T, bool> canExecuteMethod;
        private readonly Action<T> executeMethod;

        /// <summary>
        /// No checks here; the library's constructor throws for null delegates and for a
        /// non-nullable value-type T.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public override bool CanExecute(object parameter)
        {
            return canExecuteMethod?.Invoke((T)parameter) ?? true;
        }

        public override void Execute(object parameter)
        {
            executeMethod((T)parameter);
        }

        public DelegateCommand<T> ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }
    }
}
