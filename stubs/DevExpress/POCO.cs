// Stand-in for DevExpress.Mvvm.POCO (DevExpress WPF). The real one generates proxy classes that raise
// PropertyChanged; nothing served does that, so here Create calls the factory and RaisePropertyChanged
// raises the event only where the object itself implements INotifyPropertyChanged. See README.md.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace DevExpress.Mvvm.POCO
{
    public static class ViewModelSource
    {
        public static T Create<T>(Func<T> factory)
        {
            return factory();
        }
    }

    public static class POCOViewModelExtensions
    {
        /// <summary>
        /// The view model argument is ignored and every lookup goes to ServiceContainer.Default,
        /// while DevExpress looks in the view model's own service container.
        /// </summary>
        public static T GetService<T>(this object viewModel) where T : class
        {
            return ServiceContainer.Default.GetService<T>();
        }

        public static T GetService<T>(this object viewModel, string key) where T : class
        {
            return ServiceContainer.Default.GetService<T>(key);
        }

        public static T GetRequiredService<T>(this object viewModel) where T : class
        {
            var service = ServiceContainer.Default.GetService<T>();
            if (service == null)
                throw new InvalidOperationException(string.Format("No {0} is registered.", typeof(T).Name));
            return service;
        }

        public static void RaisePropertyChanged<T, TProperty>(this T viewModel, Expression<Func<T, TProperty>> property)
        {
            if (!(viewModel is INotifyPropertyChanged))
                return;
            var name = ((MemberExpression)property.Body).Member.Name;
            for (var type = viewModel.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField("PropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field == null)
                    continue;
                var handler = field.GetValue(viewModel) as PropertyChangedEventHandler;
                if (handler != null)
                    handler(viewModel, new PropertyChangedEventArgs(name));
                return;
            }
        }
    }
}
