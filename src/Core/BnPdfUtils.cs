/*
 * Merges chosen pages of several PDF files into one PDF, and builds a PDF with one page per image
 * file. Both methods report progress through the inherited OnProcessUpdatedEvent: 100 when they
 * finish and -1 when they fail. Merge also reports 20 at the start and a value after each file.
 * Errors are written to the logger and are not rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Pdf;
using SolmeRen.Core.Entity;
using SolmeRen.Core.Tools;
using Rectangle = Aspose.Pdf.Rectangle;


namespace SolmeRen.Core
{
    internal sealed class BnPdfUtils : ProcessUpdater
    {
        /// <summary>
        /// Receives a warning for each file that fails to merge and an error for any exception that
        /// aborts a whole operation.
        /// </summary>
        private readonly BnLogger _bnLogger = new BnLogger();

        /// <summary>Merge(s) PDF files</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Merge(MergeOptions o)
        {
            // Declared outside the try so the finally block can dispose every source opened so
            // far, even after a failure; sources stay open until after the merged document is
            // saved.
            var sources = new List<Document>();
            try
            {
                OnProcessUpdatedEvent(20);
                // Null or empty input returns after the 20 report, without a 100 report and
                // without writing an output file.
                if (o.InputFiles == null || o.InputFiles.Count == 0) return;
                var document = new Document();
                double progress = 20;
                // This spreads 70 points of progress across the files and leaves 10 for saving;
                // with 4 files the step is 17.5, so the reports are 37, 55, 72 and 90 because the
                // cast truncates.
                double step = (((100 - progress) - 10)/(o.InputFiles.Count*1.0));
                foreach (MergeFile f in o.InputFiles)
                {
                    try
                    {
                        var source = new Document(f.Input, f.Pwd);
                        sources.Add(source);
                        List<int> pageNumbers = SolmeRen.Core.Tools.SolmeRen.GetSelectedPageNumbers(
                            f.PageRange,
                            source.Pages.Count);
                        // Each returned number is used directly as an index into source.Pages.
                        pageNumbers.ForEach(x => document.Pages.Add(source.Pages[x]));
                    }
                    catch (Exception ex)
                    {
                        // A file that fails is logged and skipped, and the merge continues with
                        // the remaining files.
                        _bnLogger.Warn(string.Format(
                            "Failed to merge file:{0}|{1}",
                            f.Input,
                            ex.ToString()));
                    }
                    finally
                    {
                        // Progress advances here even for failed files, so the last per-file
                        // report still lands at 90.
                        progress += step;
                        OnProcessUpdatedEvent((int) progress);
                    }
                }

                // If no pages were collected, nothing is saved, yet 100 is still reported.
                if (document.Pages.Count > 0)
                {
                    document.Save(o.OutPath);
                    document.FreeMemory();
                    document.Dispose();
                }

                OnProcessUpdatedEvent(100);
            }
            catch (Exception ex)
            {
                OnProcessUpdatedEvent(-1);
                _bnLogger.Err(ex.ToString());
            }
            finally
            {
                sources.ForEach(x => x.Dispose());
            }
        }

        /// <summary>Convert pictures to PDF</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ImageToPdf(MergeOptions o)
        {
            try
            {
                var document = new Document();
                // Only Input is used; PageRange and Pwd are ignored, and a null list throws into
                // the catch below.
                var files = o.InputFiles.Select(x => x.Input).ToArray();
                int count = 0;
                var ms = new MemoryStream();

                for (var i = 0; i < files.Length; i++)
                {
                    var tmpPage = document.Pages.Add();
                    var fs = new FileStream(files[i], FileMode.Open, FileAccess.Read);
                    var buffer = new byte[fs.Length];
                    // The whole file is buffered so its bytes can back the page image; the stream
                    // is then rewound so Bitmap can read the same file to get its pixel size.
                    fs.Read(buffer, 0, buffer.Length);
                    ms = new MemoryStream(buffer);
                    fs.Position = 0;
                    var img = new System.Drawing.Bitmap(fs);
                    fs.Flush();
                    fs.Close();
                    fs.Dispose();
                    tmpPage.PageInfo.Margin.Bottom = 0;
                    tmpPage.PageInfo.Margin.Top = 0;
                    tmpPage.PageInfo.Margin.Left = 0;
                    tmpPage.PageInfo.Margin.Right = 0;
                    // The page size in points is set to the image's pixel width and height, with
                    // zero margins.
                    tmpPage.SetPageSize(img.Width, img.Height);
                    tmpPage.CropBox = new Rectangle(0, 0, img.Width, img.Height);
                    img.Dispose();
                    var image = new Aspose.Pdf.Image();
                    tmpPage.Paragraphs.Add(image);
                    image.ImageStream = ms;
                    tmpPage.FreeMemory();
                    count++;
                }

                if (count > 0)
                {
                    document.Save(o.OutPath);
                    ms.Close();
                    ms.Dispose();
                    document.FreeMemory();
                    document.Dispose();
                    OnProcessUpdatedEvent(100);
                    return;
                }

                // Reached only when there were no input files.
                OnProcessUpdatedEvent(-1);
            }
            catch (Exception ex)
            {
                OnProcessUpdatedEvent(-1);
                _bnLogger.Err(ex.ToString());
            }
        }
    }
}
