using System.Windows.Input;

namespace Garmenix.Com.ViewModels
{
    /// <summary>An always-enabled command that starts an asynchronous action.</summary>
    public class Command : ICommand
    {
        private readonly Func<object, Task> execute;

        public Command(Func<object, Task> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        /// <summary>Starts the action on the caller's context; async void so the context tracks the pending work.</summary>
        public async void Execute(object parameter)
        {
            await execute(parameter);
        }
    }
}
