using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Xunit;
using S = DocumentFormat.OpenXml.Spreadsheet;

namespace SolmeRen.Tests
{
    public class ExcelPptTests
    {
        [Fact]
        public void PdfToExcelGivesASheetPerPageNamedByItsNumber()
        {
            var dir = TestFolder.Create();
            // The wide gap splits the first line into two cells. The second text becomes sheet
            // "2".
            var input = Inputs.Pdf(dir, "table.pdf", "name            total\nrow one", "last row");
            Inputs.Run("1-02", new[] { input });
            using (var xlsx = SpreadsheetDocument.Open(Path.Combine(dir, "table.xlsx"), false))
            {
                var book = xlsx.WorkbookPart;
                var sheets = book.Workbook.Sheets.Elements<S.Sheet>().ToList();
                Assert.Equal(new[] { "1", "2" }, sheets.Select(x => x.Name.Value));
                // Only the first sheet's rows are read. Cells are joined with '|', so "name|total"
                // means two cells.
                var rows = ((WorksheetPart)book.GetPartById(sheets[0].Id)).Worksheet.Descendants<S.Row>()
                    .Select(r => string.Join("|", r.Elements<S.Cell>().Select(c => c.InnerText)));
                Assert.Equal(new[] { "name|total", "row one" }, rows);
            }

            // a range that selects no page gives an empty sheet
            var single = Inputs.Pdf(dir, "single.pdf", "only page");
            // "even" selects no page of a one-page file, yet the job still ends at 100 and writes
            // one sheet.
            Assert.Equal(100, Inputs.Run("1-02", new[] { single }, "even").CurrentFiles[0].Status);
            using (var xlsx = SpreadsheetDocument.Open(Path.Combine(dir, "single.xlsx"), false))
                Assert.Single(xlsx.WorkbookPart.Workbook.Sheets.Elements<S.Sheet>());
        }

        [Fact]
        public void PdfToPptGivesASlidePerPageAndBackToPdfAPagePerSlide()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "talk.pdf", "opening", "closing");
            Inputs.Run("1-03", new[] { input });
            var pptx = Path.Combine(dir, "talk.pptx");
            using (var presentation = PresentationDocument.Open(pptx, false))
            {
                var slides = presentation.PresentationPart.SlideParts.Select(x => x.Slide.InnerText).ToList();
                // Slide parts need not come in slide order, so the texts are sorted first:
                // "closing" before "opening".
                Assert.Equal(new[] { "closing", "opening" }, slides.OrderBy(x => x));
            }

            // The output below is talk.pdf, the same name as this input. Deleting the input first
            // means the text read comes from the PDF made from the slides.
            File.Delete(input);
            Inputs.Run("2-03", new[] { pptx });
            Assert.Equal(new[] { "opening", "closing" }, Inputs.PdfText(Path.Combine(dir, "talk.pdf")));
        }

        [Fact]
        public void ExcelToPdfHoldsTheCells()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Xlsx(dir, "sums.xlsx", new[] { "item", "price" }, new[] { "tea", "3" });
            Inputs.Run("2-02", new[] { input });
            // PdfText joins a page's words with single spaces, so all four cells read as one
            // page's text.
            Assert.Equal(new[] { "item price tea 3" }, Inputs.PdfText(Path.Combine(dir, "sums.pdf")));
        }

        [Fact]
        public void ABrokenExcelFileFails()
        {
            var dir = TestFolder.Create();
            var input = Path.Combine(dir, "broken.xlsx");
            File.WriteAllText(input, "not a workbook");
            var vm = Inputs.Run("2-02", new[] { input });
            // -1 is the failed status that Run also waits for.
            Assert.Equal(-1, vm.CurrentFiles[0].Status);
        }
    }
}
