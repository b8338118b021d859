/*
 * Base for commands whose CanExecute always returns true, so subclasses supply only Execute.
 */
using System;
using System.Windows.Input;

namespace FasdDesktopUi.Pages.DetailsPage.Commands
{
    public abstract class BaseCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        private bool _canExecute;

        /// <summary>
        /// Each call writes true through the private property, which raises CanExecuteChanged when
        /// the value changes.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            canExecute = true;
            return canExecute;
        }

        public abstract void Execute(object parameter);

        /// <summary>
        /// The setter raises CanExecuteChanged with null event arguments only when the value
        /// changes.
        /// </summary>
        private bool canExecute
        {
            get
            {
                return _canExecute;
            }

            set
            {
                if (_canExecute == value)
                    return;
                _canExecute = value;
                CanExecuteChanged?.Invoke(this, null);
            }
        }
    }
}
