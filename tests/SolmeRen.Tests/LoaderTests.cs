/*
 * Runs the BCL PDF2Word converter both directly and through the main view model. The first two
 * tests each use one PDF2Word instance in a using block. They record or cancel pages from its
 * OnPageStart handler. The third test sets convert mode 1 on a view model and checks that the job
 * fails without writing a .docx.
 */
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
            var large = Path.Combine(dir, "large.docx");
            using (var pdf2Word = new PDF2Word { LaunchTimeout = 30000 })
            {
                // This handler stays attached for both conversions on this instance. Page numbers
                // from both runs therefore land in one list, and each run starts again at 1.
                pdf2Word.OnPageStart += (number, count, file) =>
                {
                    pages.Add(number);
                    return cnvResponse.CNV_CONTINUE;
                };
                pdf2Word.ConvertToWord(input, output);
                // a reply larger than the pipe delivers at once
                File.WriteAllBytes(large, pdf2Word.ConvertToWord2(Inputs.LargePdf(dir, "large.pdf", 120)));
            }
            // The expected sequence is 1, 2 from the two-page file, then 1 to 120 from the large
            // file, in call order.
            Assert.Equal(new[] { 1, 2 }.Concat(Enumerable.Range(1, 120)), pages);
            Assert.Equal(new[] { "first page", "second page" }, Inputs.DocxParagraphs(output).Where(x => x.Length > 0));
            Assert.Equal(120 * 36, Inputs.DocxParagraphs(large).Length);
        }

        [Fact]
        public void CancellingAPageEndsTheConversion()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "two.pdf", "first page", "second page");
            using (var pdf2Word = new PDF2Word { LaunchTimeout = 30000 })
            {
                // Returning CNV_CANCEL from the first page ends the conversion. ConvertToWord then
                // throws a PDF2WordException whose ErrorCode is ERROR_USER_CANCEL.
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
            // With mode 1, the first file's status comes back as -1 and report.docx is never
            // created.
            vm.SelectedConvertMode = 1;
            Assert.Equal(-1, Inputs.Run("1-01", new[] { input }, null, vm).CurrentFiles[0].Status);
            Assert.False(File.Exists(Path.Combine(dir, "report.docx")));
        }
    }
}
