using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using SolmeRen.ViewModel;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;
using S = DocumentFormat.OpenXml.Spreadsheet;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace SolmeRen.Tests
{
    /// <summary>Inputs the tests make, and the program's jobs run as the window runs them.</summary>
    internal static class Inputs
    {
        /// <summary>A PDF with a page per text, each line of a text a line of its page.</summary>
        public static string Pdf(string dir, string name, params string[] pages)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (var text in pages)
            {
                var page = builder.AddPage(PageSize.A4);
                // y starts 760 points up the page and drops 20 per line: the third line sits at
                // 720. A text of more than 39 lines runs below the page.
                var y = 760;
                foreach (var line in text.Split('\n'))
                {
                    page.AddText(line, 12, new PdfPoint(72, y), font);
                    y -= 20;
                }
            }
            var path = Path.Combine(dir, name);
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        /// <summary>Pages of random letters, in lines, written as plain PDF objects: a large input made in a moment,
        /// where the builder takes seconds.</summary>
        public static string LargePdf(string dir, string name, int pages)
        {
            const string letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            // A fixed seed gives the same letters, and so the same file, on every run.
            var random = new Random(1);
            // Object 1 is the catalog, 2 the page tree and 3 the font. Page i (from 0) adds
            // content object 4+2i and page object 5+2i, so 120 pages make 243 objects.
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Count " + pages + " /Kids [" };
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
            for (var i = 0; i < pages; i++)
            {
                // 36 lines of 90 characters. The ' operator moves down one leading before showing
                // each string. The letters hold no parenthesis or backslash, so nothing needs
                // escaping.
                var lines = Enumerable.Range(0, 36).Select(x => "(" + new string(Enumerable.Range(0, 90).Select(y => letters[random.Next(letters.Length)]).ToArray()) + ") '");
                // With 14 points of leading from y 800, the 36th line lands at 800 - 36*14 = 296,
                // inside the 842-high page.
                var content = "BT /F1 8 Tf 14 TL 20 800 Td " + string.Join(" ", lines) + " ET";
                // /Length counts characters, which equal bytes only because the content is ASCII.
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + objects.Count + " 0 R >>");
                // Each page's reference is appended to the page tree. The Kids array is closed
                // after the loop.
                objects[1] += " " + objects.Count + " 0 R";
            }
            objects[1] += " ] >>";
            var pdf = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                // Offsets are counted in characters. They hold as byte offsets only while the text
                // stays ASCII and is written without a BOM, as WriteAllText does.
                offsets.Add(pdf.Length);
                pdf.AppendFormat("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]);
            }
            var xref = pdf.Length;
            // The entry count includes the free object 0. Each entry is exactly 20 bytes: 10
            // digits, space, 5 digits, space, 'n', space, newline.
            pdf.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", objects.Count + 1);
            offsets.ForEach(x => pdf.AppendFormat("{0:D10} 00000 n \n", x));
            // startxref holds the offset of the "xref" keyword taken above.
            pdf.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Count + 1, xref);
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, pdf.ToString());
            return path;
        }

        public static string Docx(string dir, string name, IEnumerable<string> paragraphs)
        {
            var path = Path.Combine(dir, name);
            using (var docx = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
                docx.AddMainDocumentPart().Document = new W.Document(new W.Body(paragraphs.Select(x => new W.Paragraph(new W.Run(new W.Text(x))))));
            return path;
        }

        public static string[] DocxParagraphs(string path)
        {
            using (var docx = WordprocessingDocument.Open(path, false))
                return docx.MainDocumentPart.Document.Body.Descendants<W.Paragraph>().Select(x => x.InnerText).ToArray();
        }

        /// <summary>An .xlsx of one sheet, its texts in the shared string table as Excel writes them.</summary>
        public static string Xlsx(string dir, string name, params string[][] rows)
        {
            var path = Path.Combine(dir, name);
            using (var xlsx = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var book = xlsx.AddWorkbookPart();
                // Each text is stored once, and a cell holds its index. For rows {item, price},
                // {tea, 3} the table is item, price, tea, 3, so the "3" cell holds index 3.
                // Repeated texts share their first entry.
                var strings = rows.SelectMany(x => x).Distinct().ToList();
                book.AddNewPart<SharedStringTablePart>().SharedStringTable = new S.SharedStringTable(strings.Select(x => new S.SharedStringItem(new S.Text(x))));
                var sheet = book.AddNewPart<WorksheetPart>();
                sheet.Worksheet = new S.Worksheet(new S.SheetData(rows.Select(r => new S.Row(r.Select(c => new S.Cell(new S.CellValue(strings.IndexOf(c).ToString())) { DataType = S.CellValues.SharedString })))));
                book.Workbook = new S.Workbook(new S.Sheets(new S.Sheet { Id = book.GetIdOfPart(sheet), SheetId = 1, Name = "Data" }));
            }
            return path;
        }

        /// <summary>A PDF with the same picture drawn on each of its pages: a small PNG, or the JPEG given.</summary>
        public static string PdfWithImage(string dir, string name, int pages, byte[] jpeg = null)
        {
            var png = Picture(64, 48, ImageFormat.Png);
            var builder = new PdfDocumentBuilder();
            for (var i = 0; i < pages; i++)
            {
                var page = builder.AddPage(PageSize.A4);
                if (jpeg == null)
                    page.AddPng(png, new PdfRectangle(72, 500, 328, 692));
                else
                    page.AddJpeg(jpeg, new PdfRectangle(72, 500, 328, 692));
            }
            var path = Path.Combine(dir, name);
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        public static byte[] Picture(int width, int height, ImageFormat format)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                for (var x = 0; x < width; x++)
                    for (var y = 0; y < height; y++)
                        bitmap.SetPixel(x, y, Color.FromArgb(x * 4 % 256, y * 4 % 256, 128));
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        /// <summary>Each page's text, as PdfPig reads it.</summary>
        public static string[] PdfText(string path)
        {
            using (var pdf = PdfDocument.Open(path))
                return pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))).ToArray();
        }

        /// <summary>Adds the files to the function, as the dialogs do, gives each the page range (or password),
        /// starts, and waits until every file has ended.</summary>
        public static MainViewModel Run(string key, IEnumerable<string> files, string pageRange = null, MainViewModel vm = null)
        {
            vm = vm ?? MainViewModel.Create();
            // The key is searched across every group. First throws if no function has it.
            vm.SelectedFunction = vm.AllConvertFuns.SelectMany(x => x.SubFuncs).First(x => x.Key == key);
            vm.AddFiles(files.ToList());
            // The same range, null by default, goes to every file.
            vm.CurrentFiles.ForEach(x => x.PageRange = pageRange);
            vm.Start();
            // 100 is done and -1 failed. Files in any other status keep it waiting up to 120000
            // ms, after which the assert fails.
            Assert.True(SpinWait.SpinUntil(() => vm.CurrentFiles.All(x => x.Status == 100 || x.Status == -1), 120000));
            return vm;
        }
    }
}
