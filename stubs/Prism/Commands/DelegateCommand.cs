// Stand-in for Prism (not the real library).
using System;
using System.Linq.Expressions;

namespace Prism.Commands
{
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Func<bool> canExecuteMethod;
        private readonly Action executeMethod;

        /// <summary>
        /// Null delegates are accepted here; the library's constructor throws ArgumentNullException
        /// for either.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public override bool CanExecute(object parameter)
        {
            return canExecuteMethod?.Invoke() ?? true;
        }

        public override void Execute(object parameter)
        {
            executeMethod();
        }

        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }
    }
}
