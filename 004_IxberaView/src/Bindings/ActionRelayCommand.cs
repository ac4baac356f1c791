/*
 * Adapts a parameterless Action to WPF's ICommand so that it can be bound to standard command
 * properties. The command can always execute, and the parameter is ignored.
 */
using System;
using System.Windows.Input;

namespace Ixbera.View.Bindings
{

    /// <summary>
    /// Represents an action relay command
    /// </summary>
    public sealed class ActionRelayCommand : ICommand
    {
        private readonly Action _underlyingAction;
        /// <summary>
        /// Stores handlers, but nothing in this class raises the event, because CanExecute always
        /// returns true.
        /// </summary>
        private EventHandler _canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add { _canExecuteChanged += value; }
            remove { _canExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Throws NullReferenceException if the constructor was given a null action.
            _underlyingAction();
        }

        public ActionRelayCommand(Action action)
        {
            _underlyingAction = action;
            _canExecuteChanged = null;
        }
    }

}
