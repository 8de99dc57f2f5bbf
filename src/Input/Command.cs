using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Gifster.Input
{
    public class Command : ICommand
    {
        private Action<object> Action { get; set; }

        private Predicate<object> CanExecuteCommand { get; set; }

        /// <summary>
        /// Status starts at 0 and nothing in this class reads or changes it.
        /// </summary>
        private int Status { get; set; } = 0;

        /// <summary>
        /// Event delegate for check if binded function executable
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #region Methods
        /// <summary>
        /// Execute command action on seperate thread
        /// </summary>
        public async void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                await Task.Run(() =>
                {
                    Action(parameter);
                });
            }
        }

        /// <summary>
        /// Can command action be executed
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            // Throws if built with a null predicate; every command here passes one that always
            // returns true.
            return CanExecuteCommand(parameter);
        }

        /// <summary>
        /// Raise can execute change event
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Raised only when called; nothing here calls it, so bound controls never re-query
            // CanExecute.
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }

        public Command(Action<object> executeAction, Predicate<object> canExecuteCommand)
        {
            Action = executeAction;
            CanExecuteCommand = canExecuteCommand;
        }
        #endregion
    }
}
