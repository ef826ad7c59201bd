/*
 * Adapts a parameterless action and an optional enabled-state predicate to ICommand; the command
 * parameter is ignored, and bindings query the predicate again only when RaiseCanExecuteChanged
 * fires the event.
 */
using System;
using System.Windows.Input;

namespace briveZa.ViewModels
{

    public class RelayCommand : ICommand
    {

        private readonly Action action;
        private readonly Func<bool> canExecuteEvaluator;

        public RelayCommand(Action _action, Func<bool> _canExecute)
        {
            this.action = _action;
            this.canExecuteEvaluator = _canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate means always enabled.
            if (this.canExecuteEvaluator == null) return true;
            return this.canExecuteEvaluator.Invoke();
        }

        public void Execute(object parameter)
        {
            this.action.Invoke();
        }

        public event EventHandler CanExecuteChanged;
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, new EventArgs());
    }

}
