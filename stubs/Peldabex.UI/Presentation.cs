// Stand-in for the Peldabex UI library's presentation helpers: the command and dispatcher helpers
// that the program calls, written from its calls.
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace Peldabex.UI.Presentation
{
    /// <summary>
    /// A command that runs an action, and asks an optional predicate whether it may run.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

    /// <summary>
    /// Keeps the UI thread's dispatcher, so that work from other threads can be sent to it.
    /// </summary>
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; private set; }

        public static void Initialize()
        {
            UIDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Runs the action at once on the UI thread (or where no UI thread was kept), else queues it
        /// to the UI thread.
        /// </summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (UIDispatcher == null || UIDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }
        }
    }
}
