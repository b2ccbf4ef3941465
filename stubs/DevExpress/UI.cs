// Stand-in for DevExpress.Mvvm.UI (DevExpress WPF): the open-file service. It wraps the WPF dialog inside its
// methods and derives from no WPF type, so that view models that name it still load where WPF does not run. See README.md.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm.UI
{
    public class OpenFileDialogService : IOpenFileDialogService
    {
        private string[] _fileNames = new string[0];

        public bool Multiselect { get; set; }

        public string Filter { get; set; }

        public IEnumerable<IFileInfo> Files
        {
            get { return _fileNames.Select(x => (IFileInfo)new FileInfoWrapper(x)).ToList(); }
        }

        public bool ShowDialog()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = Filter, Multiselect = Multiselect };
            if (dialog.ShowDialog() != true)
                return false;
            _fileNames = dialog.FileNames;
            return true;
        }

        private class FileInfoWrapper : IFileInfo
        {
            private readonly string _fullName;

            public FileInfoWrapper(string fullName)
            {
                _fullName = fullName;
            }

            public string GetFullName()
            {
                return _fullName;
            }
        }
    }
}
