using System;
using System.Windows.Input;

namespace Trakker.BaseClasses
{
    /// <summary>
    /// Runs the given action. The view models check their own Can... flags, so the command is
    /// always executable.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action execute;

        public RelayCommand(Action execute)
        {
            this.execute = execute;
        }

        // Never raised, since CanExecute never changes.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}
