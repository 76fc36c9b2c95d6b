// Stand-in for Prism's DelegateCommand (Prism is not served here); written from this program's calls.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Always executable: the program gives no can-execute conditions.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public void Execute() => _executeMethod();

        void ICommand.Execute(object parameter) => Execute();

        bool ICommand.CanExecute(object parameter) => true;
    }

    /// <summary>
    /// The command parameter is cast to T; a null parameter gives default(T).
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public void Execute(T parameter) => _executeMethod(parameter);

        void ICommand.Execute(object parameter) => Execute(parameter == null ? default(T) : (T)parameter);

        bool ICommand.CanExecute(object parameter) => true;
    }
}
