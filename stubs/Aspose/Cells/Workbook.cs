// Stand-in for Aspose.Cells: a workbook is its named sheets of cell texts, read and written as .xlsx through
// DocumentFormat.OpenXml, and to PDF as text lines. Written from the program's callers; see README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using S = DocumentFormat.OpenXml.Spreadsheet;

namespace Aspose.Cells
{
    public enum SaveFormat
    {
        Auto,
        Xlsx,
        Pdf
    }

    public class Workbook : IDisposable
    {
        public Workbook()
        {
            Worksheets = new WorksheetCollection();
            Worksheets.Add("Sheet1");
        }

        /// <summary>
        /// Only an .xlsx package is read here, and each cell comes back as its text; Aspose.Cells
        /// also opens .xls and other formats, so an .xls stream throws in this stub.
        /// </summary>
        public Workbook(Stream stream)
        {
            Worksheets = new WorksheetCollection();
            using (var xlsx = SpreadsheetDocument.Open(new MemoryStream(Streams.ReadAll(stream)), false))
            {
                var part = xlsx.WorkbookPart;
                var strings = part.SharedStringTablePart == null ? new List<string>() : part.SharedStringTablePart.SharedStringTable.Elements<S.SharedStringItem>().Select(x => x.InnerText).ToList();
                foreach (var sheet in part.Workbook.Sheets.Elements<S.Sheet>())
                {
                    var worksheet = Worksheets[Worksheets.Add(sheet.Name)];
                    var data = ((WorksheetPart)part.GetPartById(sheet.Id)).Worksheet.Descendants<S.Row>();
                    foreach (var row in data)
                    {
                        var cells = new List<string>();
                        foreach (var cell in row.Elements<S.Cell>())
                        {
                            var column = cell.CellReference == null ? cells.Count : Column(cell.CellReference.Value);
                            while (cells.Count < column)
                                cells.Add(string.Empty);
                            var text = cell.CellValue == null ? cell.InnerText : cell.CellValue.Text;
                            cells.Add(cell.DataType != null && cell.DataType.Value == S.CellValues.SharedString ? strings[int.Parse(text)] : text);
                        }
                        worksheet.Rows.Add(cells);
                    }
                }
            }
        }

        public WorksheetCollection Worksheets { get; private set; }

        /// <summary>An .xlsx whatever the format asked (Auto included), or PDF: the rows as text lines, sheet after sheet.</summary>
        public void Save(Stream stream, SaveFormat format)
        {
            var content = format == SaveFormat.Pdf ? TextPdf.Build(TextPdf.Flow(Worksheets.SelectMany(x => x.Rows).Select(x => string.Join(" ", x)))) : ToXlsx();
            stream.Write(content, 0, content.Length);
        }

        /// <summary>
        /// Always writes .xlsx whatever the path's extension, unlike Aspose.Cells, which picks the
        /// format from the extension.
        /// </summary>
        public void Save(string path)
        {
            File.WriteAllBytes(path, ToXlsx());
        }

        /// <summary>
        /// Empty in this stub; Aspose.Cells releases the workbook's resources here.
        /// </summary>
        public void Dispose()
        {
        }

        private byte[] ToXlsx()
        {
            using (var stream = new MemoryStream())
            {
                using (var xlsx = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
                {
                    var part = xlsx.AddWorkbookPart();
                    var sheets = new S.Sheets();
                    part.Workbook = new S.Workbook(sheets);
                    uint id = 1;
                    foreach (var worksheet in Worksheets)
                    {
                        var sheetPart = part.AddNewPart<WorksheetPart>();
                        var rows = worksheet.Rows.Select(r => new S.Row(r.Select(c => new S.Cell(new S.InlineString(new S.Text(c))) { DataType = S.CellValues.InlineString })));
                        sheetPart.Worksheet = new S.Worksheet(new S.SheetData(rows));
                        sheets.Append(new S.Sheet { Id = part.GetIdOfPart(sheetPart), SheetId = id++, Name = worksheet.Name });
                    }
                }
                return stream.ToArray();
            }
        }

        /// <summary>The column of a cell reference such as "B3", from 0.</summary>
        private static int Column(string reference)
        {
            return reference.TakeWhile(char.IsLetter).Aggregate(0, (n, c) => n * 26 + char.ToUpper(c) - 'A' + 1) - 1;
        }
    }

    public class WorksheetCollection : List<Worksheet>
    {
        public Worksheet this[string name]
        {
            get { return this.First(x => x.Name == name); }
        }

        public int Add(string name)
        {
            Add(new Worksheet { Name = name });
            return Count - 1;
        }
    }

    public class Worksheet
    {
        internal readonly List<List<string>> Rows = new List<List<string>>();

        public string Name { get; set; }

        /// <summary>Copies the other sheet's cells, not its name.</summary>
        public void Copy(Worksheet source)
        {
            Rows.Clear();
            Rows.AddRange(source.Rows.Select(x => x.ToList()));
        }
    }
}
