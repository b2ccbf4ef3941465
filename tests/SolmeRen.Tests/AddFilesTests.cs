using System.IO;
using System.Linq;
using DevExpress.Mvvm;
using SolmeRen.ViewModel;
using Xunit;

namespace SolmeRen.Tests
{
    public class AddFilesTests
    {
        [Fact]
        public void FolderAndFileDialogsAddOnlyTheFunctionsFileTypes()
        {
            var dir = TestFolder.Create();
            var pdf = Path.Combine(dir, "a.pdf");
            var txt = Path.Combine(dir, "b.txt");
            File.WriteAllText(pdf, "%PDF-1.4");
            File.WriteAllText(txt, "text");
            var folders = new FolderDialogDouble { ResultPath = dir };
            var files = new OpenFileDialogDouble();
            // Both doubles go into the default container, which every test of the assembly shares;
            // Doubles.cs turns off parallel test runs for that reason.
            ServiceContainer.Default.RegisterService(folders);
            ServiceContainer.Default.RegisterService(files);

            var vm = MainViewModel.Create();
            vm.SelectedFunction = vm.AllConvertFuns[0].SubFuncs.First(x => x.Key == "1-05");
            vm.OpenFolder();
            // Of a.pdf and b.txt in the folder, only the PDF is added for "1-05".
            Assert.Equal(new[] { pdf }, vm.CurrentFiles.Select(x => x.FileName));

            vm.SelectedFunction = vm.AllConvertFuns[2].SubFuncs.First(x => x.Key == "3-01");
            // The double returns every chosen file whatever its filter, so dropping b.txt here is
            // the view model's doing.
            files.Chosen = new[] { txt, pdf };
            vm.OpenFile();
            Assert.Equal("Adobe PDF File(pdf)|*.pdf", files.Filter);
            Assert.Equal(new[] { pdf }, vm.CurrentFiles.Select(x => x.FileName));

            vm.RemoveFile(pdf);
            Assert.Empty(vm.CurrentFiles);
            Assert.True(vm.ShowDragContainer);

            vm.SelectedFunction = vm.AllConvertFuns[1].SubFuncs.First(x => x.Key == "2-04");
            // Chosen still holds both files, so the dialog "succeeds" again; only the filter it
            // was given is checked.
            vm.OpenFile();
            // The filter is "description|patterns"; the patterns follow the first '|', split on
            // ';' and trimmed.
            var patterns = files.Filter.Split('|')[1].Split(';').Select(x => x.Trim());
            Assert.Equal(new[] { "*.jpg", "*.jpeg", "*.jpe", "*.gif", "*.png", "*.bmp", "*.tif", "*.tiff" }, patterns);
        }
    }
}
