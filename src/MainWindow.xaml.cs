/*
 * Hands each user action to MainViewModel, then calls Refresh, which rebinds the DataContext so
 * every binding reads the view model again. A one-second timer does the same while a conversion
 * runs, and once more after it ends. The dialog services go into the shared ServiceContainer
 * before the view model is created: the unnamed one for RegisterView, and "c" and "m" for Comfirm
 * and BnMessage. StatusConverter formats a file's progress for the grid.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using SolmeRen.Core;
using SolmeRen.ViewModel;

namespace SolmeRen
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainViewModel _viewModel;
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// True while Refresh rebinds, so a SelectionChanged raised by the rebinding is ignored
        /// instead of setting SelectedFunction again and calling Refresh from inside Refresh.
        /// </summary>
        private bool _refreshing;
        /// <summary>
        /// IsProcessing as it was on the previous tick; this gives one last refresh after a
        /// conversion ends.
        /// </summary>
        private bool _wasProcessing;

        public MainWindow()
        {
            ServiceContainer.Default.RegisterService(new DialogService { ViewType = typeof(Views.RegisterView) });
            ServiceContainer.Default.RegisterService("c", new DialogService { ViewType = typeof(Views.Comfirm) });
            ServiceContainer.Default.RegisterService("m", new DialogService { ViewType = typeof(Views.BnMessage) });
            ServiceContainer.Default.RegisterService(new OpenFileDialogService());
            ServiceContainer.Default.RegisterService(new FolderBrowserDialogService());
            InitializeComponent();
            _viewModel = MainViewModel.Create();
            Refresh();
            //the view model raises no PropertyChanged: the view is read again after each action, and while converting
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += OnTick;
            _timer.Start();
        }

        private void Refresh()
        {
            _refreshing = true;
            // Setting null first makes WPF read every binding again, since assigning the same
            // object again would not.
            DataContext = null;
            DataContext = _viewModel;
            PageRangeColumn.Header = _viewModel.PageHeader;
            _refreshing = false;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Every tick while IsProcessing is true refreshes. On the first tick after it turns
            // false, _wasProcessing is still true, so the final state is shown once; after that,
            // idle ticks do nothing.
            if (_viewModel.IsProcessing || _wasProcessing)
                Refresh();
            _wasProcessing = _viewModel.IsProcessing;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _viewModel.OnLoaded();
        }

        private void OnFunctionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_refreshing || e.AddedItems.Count == 0)
                return;
            _viewModel.SelectedFunction = (SubFunc)e.AddedItems[0];
            Refresh();
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;
            _viewModel.DropFile(sender, e);
            Refresh();
        }

        private void OnAddFiles(object sender, RoutedEventArgs e)
        {
            _viewModel.OpenFile();
            Refresh();
        }

        private void OnAddFolder(object sender, RoutedEventArgs e)
        {
            _viewModel.OpenFolder();
            Refresh();
        }

        private void OnRemoveAll(object sender, RoutedEventArgs e)
        {
            _viewModel.DeleteAllFiles();
            Refresh();
        }

        private void OnRemoveFile(object sender, RoutedEventArgs e)
        {
            // Each row's remove button has that row's InputModel as its DataContext, which names
            // the file to remove.
            _viewModel.RemoveFile(((InputModel)((FrameworkElement)sender).DataContext).FileName);
            Refresh();
        }

        private void OnRegister(object sender, RoutedEventArgs e)
        {
            _viewModel.OpenRegisterView();
            Refresh();
        }

        private void OnBrowse(object sender, RoutedEventArgs e)
        {
            _viewModel.PickOutputFolder();
            Refresh();
        }

        private void OnStart(object sender, RoutedEventArgs e)
        {
            // Commits a cell still being edited in the file grid, so the view model has the typed
            // value when Start runs.
            FileList.CommitEdit(DataGridEditingUnit.Row, true);
            _viewModel.Start();
            Refresh();
        }

        private void OnStart2(object sender, RoutedEventArgs e)
        {
            _viewModel.Start2();
            Refresh();
        }
    }

    /// <summary>
    /// A file's status through its StatusFormat: the progress as a share of 100
    /// </summary>
    public class StatusConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var format = values[0] as string;
            // A missing format or a progress that isn't an int gives an empty string. For example,
            // 45 becomes 0.45, so a percent format shows it as 45 %.
            if (format == null || !(values[1] is int))
                return string.Empty;
            return string.Format(format, (int)values[1] / 100.0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
