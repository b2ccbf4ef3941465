/*
 * Loads a document with the Aspose library that matches its extension into the one field for that
 * kind, or only sets DwgFile for a .dwg. A load that throws leaves every field empty, which
 * IsOpened reports. GetPageCount and GetFileSize are static helpers: the first opens the file
 * through this class with no password and disposes it after counting, the second formats the size
 * on disk.
 */
using System;
using System.IO;

namespace SolmeRen.Core.Tools
{
    /// <summary>
    /// Opens an input file by its extension
    /// </summary>
    internal class AsposeFile : IDisposable
    {
        public Aspose.Words.Document WordFile;
        public Aspose.Cells.Workbook ExcelFile;
        public Aspose.Slides.Presentation PptFile;
        public Aspose.Pdf.Document PdfFile;
        public bool DwgFile;

        public AsposeFile(string fileName, string password)
        {
            try
            {
                // ToLower makes .PDF and .Pdf match; any other extension, or none, opens nothing
                // and leaves IsOpened false.
                switch ((Path.GetExtension(fileName) ?? string.Empty).ToLower())
                {
                    case ".doc":
                    case ".docx":
                        WordFile = new Aspose.Words.Document(fileName);
                        break;
                    case ".xls":
                    case ".xlsx":
                        // The stream is closed as soon as the workbook has been built from it.
                        using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                        {
                            ExcelFile = new Aspose.Cells.Workbook(stream);
                        }
                        break;
                    case ".ppt":
                    case ".pptx":
                        PptFile = new Aspose.Slides.Presentation(fileName);
                        break;
                    case ".pdf":
                        // A null password is passed as an empty one.
                        PdfFile = new Aspose.Pdf.Document(fileName, password ?? string.Empty);
                        break;
                    case ".dwg":
                        DwgFile = true;
                        break;
                }
            }
            catch (Exception)
            {
                // a wrong password or a broken file: nothing is opened
            }
        }

        public bool IsOpened
        {
            get { return WordFile != null || ExcelFile != null || PptFile != null || PdfFile != null || DwgFile; }
        }

        public static string GetPageCount(string fileName)
        {
            using (var file = new AsposeFile(fileName, null))
            {
                try
                {
                    // The checks run in this order: PDF and Word give pages, Excel gives
                    // worksheets and PowerPoint gives slides. A .dwg, a file that didn't open, or
                    // a count that throws gives an empty string.
                    if (file.PdfFile != null)
                        return file.PdfFile.Pages.Count.ToString();
                    if (file.WordFile != null)
                        return file.WordFile.PageCount.ToString();
                    if (file.ExcelFile != null)
                        return file.ExcelFile.Worksheets.Count.ToString();
                    if (file.PptFile != null)
                        return file.PptFile.Slides.Count.ToString();
                }
                catch (Exception)
                {
                    // the count can't be read
                }
                return string.Empty;
            }
        }

        public static string GetFileSize(string fileName)
        {
            // A missing file throws here, and this method doesn't catch it.
            var size = new FileInfo(fileName).Length;
            if (size < 1024)
                return string.Format("{0} B", size);
            // For example, 1536 bytes give 1.5 KB; 0.## drops trailing zeros, so 2048 bytes give 2
            // KB and 1048576 bytes give 1 MB.
            if (size < 1024 * 1024)
                return string.Format("{0:0.##} KB", size / 1024.0);
            return string.Format("{0:0.##} MB", size / (1024.0 * 1024.0));
        }

        public void Dispose()
        {
            if (PdfFile != null)
                PdfFile.Dispose();
            if (ExcelFile != null)
                ExcelFile.Dispose();
            if (PptFile != null)
                PptFile.Dispose();
        }
    }
}
