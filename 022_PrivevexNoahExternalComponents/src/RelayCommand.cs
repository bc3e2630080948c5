/*
 * Wraps an action and an optional predicate as an ICommand. Both CanExecute and Execute cast the
 * untyped parameter to T and pass it on.
 */
using System;
using System.Windows.Input;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Command that hands its parameter to a delegate; without a canExecute it can always run.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // The cast throws when the parameter is not a T, or when it is null and T is a value
            // type.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            // The command never raises this itself. Callers invoke RaiseCanExecuteChanged when the
            // predicate's inputs change, so that bound controls query CanExecute again.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
