using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolmeRen.BCL.Word;
using Xunit;

namespace SolmeRen.Tests
{
    /// <summary>PDF to Word through BCL's loader process: behind the licence check, where tests begin, and through
    /// the program, which the check stops.</summary>
    public class LoaderTests
    {
        [Fact]
        public void TheLoaderConvertsEachPageWithACallback()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "two.pdf", "first page", "second page");
            var output = Path.Combine(dir, "two.docx");
            var pages = new List<int>();
            using (var pdf2Word = new PDF2Word { LaunchTimeout = 30000 })
            {
                pdf2Word.OnPageStart += (number, count, file) =>
                {
                    pages.Add(number);
                    return cnvResponse.CNV_CONTINUE;
                };
                pdf2Word.ConvertToWord(input, output);
            }
            Assert.Equal(new[] { 1, 2 }, pages);
            Assert.Equal(new[] { "first page", "second page" }, Inputs.DocxParagraphs(output).Where(x => x.Length > 0));
        }

        [Fact]
        public void CancellingAPageEndsTheConversion()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "two.pdf", "first page", "second page");
            using (var pdf2Word = new PDF2Word { LaunchTimeout = 30000 })
            {
                pdf2Word.OnPageStart += (number, count, file) => cnvResponse.CNV_CANCEL;
                var error = Assert.Throws<PDF2WordException>(() => pdf2Word.ConvertToWord(input, Path.Combine(dir, "two.docx")));
                Assert.Equal(hrError.ERROR_USER_CANCEL, error.ErrorCode);
            }
        }

        [Fact]
        public void TheProgramsModeOneStopsAtTheRefusedKey()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "report.pdf", "text");
            var vm = ViewModel.MainViewModel.Create();
            vm.SelectedConvertMode = 1;
            Assert.Equal(-1, Inputs.Run("1-01", new[] { input }, null, vm).CurrentFiles[0].Status);
            Assert.False(File.Exists(Path.Combine(dir, "report.docx")));
        }
    }
}
