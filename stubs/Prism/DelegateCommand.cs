// Stand-in for Prism 4's DelegateCommand (Microsoft.Practices.Prism), which is not served here.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// 执行给定动作的命令
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            _executeMethod = executeMethod;
        }

        /// <summary>
        /// Subscriptions are dropped here, so CanExecuteChanged never fires, whereas Prism's
        /// DelegateCommand keeps handlers and raises them from RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute() => _executeMethod();

        void ICommand.Execute(object parameter) => Execute();
    }

    /// <summary>
    /// 以 T 类型参数执行给定动作的命令
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(T parameter) => _executeMethod(parameter);

        void ICommand.Execute(object parameter) => Execute((T)parameter);
    }
}
