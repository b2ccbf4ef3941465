/*
 * Runs the conversion jobs through Inputs.Run and reads their outputs back. It checks that text
 * survives PDF to Word, EPUB and HTML in page order. It also checks that Word to PDF respects a
 * page range, and that broken or minimal inputs end with the status the test expects. Each test
 * uses its own folder from TestFolder.Create, and outputs keep the input's base name with a new
 * extension.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace SolmeRen.Tests
{
    public class WordTests
    {
        [Fact]
        public void PdfToWordHoldsTheTextInPageOrder()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "report.pdf", "first page\nmore text", "second page");
            // The newline inside the first page's text becomes two separate paragraphs. Empty
            // paragraphs are filtered out before the order is compared.
            Inputs.Run("1-01", new[] { input });
            var paragraphs = Inputs.DocxParagraphs(Path.Combine(dir, "report.docx")).Where(x => x.Length > 0);
            Assert.Equal(new[] { "first page", "more text", "second page" }, paragraphs);
        }

        [Fact]
        public void PdfToEpubHoldsTheText()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "story.pdf", "chapter one", "chapter two");
            Inputs.Run("1-07", new[] { input });
            using (var epub = ZipFile.OpenRead(Path.Combine(dir, "story.epub")))
            {
                // An EPUB zip must have the mimetype entry first.
                Assert.Equal("mimetype", epub.Entries[0].FullName);
                var page = new StreamReader(epub.GetEntry("OEBPS/page.xhtml").Open()).ReadToEnd();
                // Both chapters end up in one page.xhtml, and the first page's text comes before
                // the second's.
                Assert.True(page.IndexOf("chapter one") < page.IndexOf("chapter two"));
            }
        }

        [Fact]
        public void PdfToHtmlHoldsTheTextAndLinksItsStyle()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "site.pdf", "welcome", "goodbye");
            Inputs.Run("1-04", new[] { input });
            // The search is recursive because the HTML may be written in a subfolder. Single also
            // asserts that exactly one HTML file exists.
            var html = Directory.GetFiles(dir, "*.html", SearchOption.AllDirectories).Single();
            var text = File.ReadAllText(html);
            Assert.Contains("<p>welcome</p>", text);
            Assert.Contains("<p>goodbye</p>", text);
            var css = Path.Combine(Path.GetDirectoryName(html), Path.GetFileNameWithoutExtension(html) + "_files");
            // The page links its stylesheet by a relative path under a folder named after the HTML
            // file plus _files, and that file must exist.
            Assert.Contains(Path.GetFileName(css) + "/style.css", text);
            Assert.True(File.Exists(Path.Combine(css, "style.css")));

            // a name holding ".html", as a saved web page's printout has it
            var printout = Inputs.Pdf(TestFolder.Create(), "index.html.pdf", "printed");
            Assert.Equal(100, Inputs.Run("1-04", new[] { printout }).CurrentFiles[0].Status);
        }

        [Fact]
        public void WordToPdfHoldsTheParagraphsOfTheChosenPages()
        {
            var dir = TestFolder.Create();
            // Fifty one-line paragraphs are enough to fill two PDF pages.
            var input = Inputs.Docx(dir, "long.docx", Enumerable.Range(1, 50).Select(x => "para " + x));
            Inputs.Run("2-01", new[] { input });
            var pages = Inputs.PdfText(Path.Combine(dir, "long.pdf"));
            Assert.Equal(2, pages.Length);
            // PdfText joins a page's words with spaces, so the first page starts with the first
            // two paragraphs.
            Assert.StartsWith("para 1 para 2", pages[0]);

            // Range "2" rewrites long.pdf with only the second page, which ends with the last
            // paragraph.
            Inputs.Run("2-01", new[] { input }, "2");
            pages = Inputs.PdfText(Path.Combine(dir, "long.pdf"));
            Assert.EndsWith("para 50", Assert.Single(pages));
        }

        [Fact]
        public void ABrokenWordFileFails()
        {
            var dir = TestFolder.Create();
            var input = Path.Combine(dir, "broken.docx");
            // Plain text saved with a .docx name cannot be opened as a document, so the status is
            // -1.
            File.WriteAllText(input, "not a document");
            var vm = Inputs.Run("2-01", new[] { input });
            Assert.Equal(-1, vm.CurrentFiles[0].Status);
        }

        [Fact]
        public void DwgToPdfGivesOnePage()
        {
            var dir = TestFolder.Create();
            var input = Path.Combine(dir, "plan.dwg");
            // Even a four-byte drawing file must still produce a single-page PDF.
            File.WriteAllBytes(input, new byte[] { 0x41, 0x43, 0x31, 0x30 });
            Inputs.Run("2-05", new[] { input });
            Assert.Single(Inputs.PdfText(Path.Combine(dir, "plan.pdf")));
        }
    }
}
