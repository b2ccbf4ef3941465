// Stand-in for DevExpress.Mvvm (DevExpress WPF): the commands, service interfaces and the service
// container that the program's view models use. Written from the program's callers; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public class UICommand
    {
        public object Id { get; set; }
        public object Caption { get; set; }
        public ICommand Command { get; set; }
        public bool IsDefault { get; set; }
        public bool IsCancel { get; set; }
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Nothing raises this event here, so bound controls keep the CanExecute result they first
        /// read, while the DevExpress command raises it.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter is T ? (T)parameter : default(T));
        }

        public void Execute(object parameter)
        {
            _execute(parameter is T ? (T)parameter : default(T));
        }
    }

    public interface IDialogService
    {
        UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel);
    }

    public interface IMessageBoxService
    {
    }

    public interface IFileInfo
    {
        string GetFullName();
    }

    public interface IOpenFileDialogService
    {
        string Filter { get; set; }
        IEnumerable<IFileInfo> Files { get; }
        bool ShowDialog();
    }

    public interface IFolderBrowserDialogService
    {
        string ResultPath { get; }
        bool ShowDialog();
    }

    /// <summary>The services a view model finds through GetService: registered by the window, by key or without one.</summary>
    public class ServiceContainer
    {
        public static readonly ServiceContainer Default = new ServiceContainer();

        private readonly List<KeyValuePair<string, object>> _services = new List<KeyValuePair<string, object>>();

        public void RegisterService(object service)
        {
            RegisterService(null, service);
        }

        public void RegisterService(string key, object service)
        {
            lock (_services)
            {
                _services.RemoveAll(x => x.Key == key && x.Value.GetType() == service.GetType());
                _services.Add(new KeyValuePair<string, object>(key, service));
            }
        }

        public T GetService<T>(string key = null) where T : class
        {
            lock (_services)
            {
                return _services.Where(x => x.Key == key).Select(x => x.Value).OfType<T>().LastOrDefault();
            }
        }
    }
}
