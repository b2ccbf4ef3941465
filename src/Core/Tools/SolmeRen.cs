/*
 * Defines the base conversion flow. Convert opens the input with AsposeFile, picks the first
 * loaded format in the order Word, Excel, PowerPoint, PDF, DWG, and calls the matching hook. It
 * reports progress 20 at the start, 100 on completion and -1 on failure. The hooks are empty here,
 * so subclasses override only the formats they handle. Static helpers turn a page-range string
 * into selected or unselected 1-based page numbers, and Dispose releases the opened input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace SolmeRen.Core.Tools
{
    using Entity;
    internal class SolmeRen : ProcessUpdater, IDisposable
    {
        /// <summary>
        /// Read from the TEMP environment variable when the instance is created; subclasses place
        /// intermediate files here.
        /// </summary>
        protected string TempFolder = Environment.GetEnvironmentVariable("TEMP");
        protected AsposeFile InputAsposeFile;
        protected BnLogger _bnLogger = new BnLogger();

        public virtual void Convert(ConvertOption option)
        {
            try
            {
                OnProcessUpdatedEvent(20);
                InputAsposeFile = new AsposeFile(option.InputFile, option.FilePwd);
                // If AsposeFile cannot open the input, the run ends with -1 and no 100 is
                // reported.
                if (!InputAsposeFile.IsOpened)
                {
                    _bnLogger.Warn("Failed to convert");
                    OnProcessUpdatedEvent(-1);
                    return;
                }

                if (InputAsposeFile.WordFile != null)
                {
                    _bnLogger.Info("ConvertFromWord Start");
                    ConvertFromWord(InputAsposeFile.WordFile, option);
                    _bnLogger.Info("ConvertFromWord End");
                }
                else if (InputAsposeFile.ExcelFile != null)
                {
                    _bnLogger.Info("ConvertFromExcel Start");
                    ConvertFromExcel(InputAsposeFile.ExcelFile, option);
                    _bnLogger.Info("ConvertFromExcel End");
                }
                else if (InputAsposeFile.PptFile != null)
                {
                    _bnLogger.Info("ConvertFromPpt Start");
                    ConvertFromPpt(InputAsposeFile.PptFile, option);
                    _bnLogger.Info("ConvertFromPpt End");
                }
                else if (InputAsposeFile.PdfFile != null)
                {
                    _bnLogger.Info("ConvertFromPdf Start");
                    ConvertFromPdf(InputAsposeFile.PdfFile, option);
                    _bnLogger.Info("ConvertFromPdf End");
                }
                else if (InputAsposeFile.DwgFile)
                {
                    _bnLogger.Info("ConvertFromDwg Start");
                    ConvertFromDwg(option);
                    _bnLogger.Info("ConvertFromDwg End");
                }

                // Reached even when no format matched, in which case no hook ran.
                OnProcessUpdatedEvent(100);
            }
            catch (Exception ex)
            {
                // Exceptions from opening or from a hook are logged and reported as -1, and are
                // not rethrown to the caller.
                OnProcessUpdatedEvent(-1);
                _bnLogger.Err(ex.ToString());
            }
        }

        protected virtual void ConvertFromImage(ConvertOption option)
        {
        }

        protected virtual void ConvertFromPdf(Aspose.Pdf.Document pdfFile, ConvertOption option)
        {
        }

        protected virtual void ConvertFromPpt(Aspose.Slides.Presentation pptFile, ConvertOption option)
        {
        }

        protected virtual void ConvertFromExcel(Aspose.Cells.Workbook excelFile, ConvertOption option)
        {
        }

        protected virtual void ConvertFromWord(Aspose.Words.Document wordFile, ConvertOption option)
        {
        }

        protected virtual void ConvertFromDwg(ConvertOption option)
        {
        }

        /// <summary>
        /// An empty range means every page is selected, so nothing is unselected. Otherwise the
        /// method returns, in ascending order, the pages 1..pageCount missing from the selection;
        /// for example, "2-3" with 4 pages gives [1, 4].
        /// </summary>
        public static List<int> GetUnSelectedPageNumbers(string pageRange, int pageCount)
        {
            var result = new List<int>();
            if (string.IsNullOrEmpty(pageRange))
                return result;
            var pages = GetSelectedPageNumbers(pageRange, pageCount);
            for (var i = 0; i < pageCount; i++)
            {
                var page = i + 1;
                if (!pages.Contains(page))
                    result.Add(page);
            }
            return result;
        }

        public static List<int> GetSelectedPageNumbers(string pageRange, int pageCount)
        {
            // The full list 1..pageCount is returned only when pageRange is null or empty.
            var result = new List<int>();
            for (var i = 0; i < pageCount; i++)
            {
                result.Add(i + 1);
            }
            if (string.IsNullOrEmpty(pageRange))
                return result;
            var pages = new List<int>();
            // Each comma-separated token becomes an inclusive span: "-5" means 1..5, "3-" means
            // 3..pageCount, "2-4" means 2..4 and "7" means 7..7. Tokens that fail to parse are
            // skipped.
            pageRange.Split(',').ToList().ForEach(p =>
            {
                int first;
                int last;

                if (p.StartsWith("-"))
                {
                    var trimedText = p.TrimStart('-');
                    if (!int.TryParse(trimedText, out last))
                        return;
                    first = 1;
                }
                else if (p.EndsWith("-"))
                {
                    var trimedText = p.TrimEnd('-');
                    if (!int.TryParse(trimedText, out first))
                        return;
                    last = pageCount;
                }
                else if (p.Contains("-"))
                {
                    // Only the first two dash-separated parts are used, so "1-2-3" selects 1..2.
                    var items = p.Split('-');
                    var f = items[0];
                    var l = items[1];
                    if (!(int.TryParse(f, out first) && int.TryParse(l, out last)))
                        return;
                }
                else
                {
                    if (!int.TryParse(p, out first))
                        return;
                    last = first;
                }

                for (int i = first; i < last + 1; i++)
                {
                    // Pages past pageCount end the span, and pages already taken are not added
                    // again. For example, "1-3,2,8-" with 5 pages yields [1, 2, 3] in the order
                    // first met.
                    if (i > pageCount)
                        break;
                    if (!pages.Contains(i))
                        pages.Add(i);
                }
            });

            // The keywords odd and even fail the numeric parse above and are matched here against
            // the whole string.
            if (pageRange == "odd")
            {
                for (int i = 0; i < pageCount; i++)
                {
                    var page = i + 1;
                    if (page % 2 != 0)
                        pages.Add(page);
                }
            }
            else if (pageRange == "even")
            {
                for (int i = 0; i < pageCount; i++)
                {
                    var page = i + 1;
                    if (page % 2 == 0)
                        pages.Add(page);
                }
            }
            return pages;
        }

        public virtual void Dispose()
        {
            // There is nothing to release when Convert never opened an input.
            if (InputAsposeFile == null)
                return;
            InputAsposeFile.Dispose();
        }
    }
}
