/*
 * Converts the selected pages of a PDF into one PowerPoint file. For Excel and Word input it runs
 * the base handler and then the inherited ConvertByPdf. The PDF path works in batches of 30
 * selected pages: each page is saved alone as a temporary PPTX, each batch's page files are merged
 * into a part file, and the part files are merged into the result written to option.OutPath. All
 * temporary files share a random prefix in TempFolder and are deleted once read. AddStep reports
 * progress after each part is built and after each part is merged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Path = System.IO.Path;

using Aspose.Slides;
using Aspose.Pdf;
using Aspose.Words;
using Aspose.Cells;
using SolmeRen.Core.Entity;

namespace SolmeRen.Core.Tools
{
    /// <summary>
    /// PPT转换器
    /// </summary>
    internal sealed class BnPptConverter : BnByPdf
    {
        /// <summary>
        /// Excel and Word input run the base handling first and then hand the same option to the
        /// inherited ConvertByPdf.
        /// </summary>
        protected override void ConvertFromExcel(Workbook excelFile, ConvertOption option)
        {
            base.ConvertFromExcel(excelFile, option);
            this.ConvertByPdf(option);
        }

        protected override void ConvertFromWord(Aspose.Words.Document wordFile, ConvertOption option)
        {
            base.ConvertFromWord(wordFile, option);
            this.ConvertByPdf(option);
        }

        protected override void ConvertFromPdf(Aspose.Pdf.Document pdfFile, ConvertOption option)
        {
            base.ConvertFromPdf(pdfFile, option);
            // Batch size. For example, 65 selected pages give partCount = ceil(65 / 30) = 3,
            // covering selection positions 0–29, 30–59 and 60–64. With no selected pages partCount
            // is 0, so both loops are skipped and a presentation with no slides is saved.
            int pageLimit = 30;
            var pageNumbers = SolmeRen.GetSelectedPageNumbers(option.PageRange, pdfFile.Pages.Count);
            int partCount = (int) Math.Ceiling(pageNumbers.Count / (double) pageLimit);
            // The Guid in "N" form (32 hex digits) keeps this run's temporary names apart from any
            // other files in TempFolder.
            string prefix = string.Format("temp{0:N}_", Guid.NewGuid());
            // The per-part progress share comes from the part count and 0.5, and is added once for
            // each finished part.
            double stepPercentage = GetStepPercentage(partCount, 0.5);

            for (int part = 1; part <= partCount; part++)
            {
                int partStart = (part - 1) * pageLimit;
                // The last batch is clamped to the list length, so 65 pages give a third part of
                // 60–64, not 60–89.
                int partEnd = (part * pageLimit <= pageNumbers.Count) ? (part * pageLimit) : pageNumbers.Count;

                for (int i = partStart; i < partEnd; i++)
                {
                    // Page files are keyed by the position i in the selection rather than by the
                    // PDF page number, so the merge loop below can rebuild the same name.
                    string pageFile = Path.Combine(TempFolder, string.Format("{0}p{1}.pptx", prefix, i));
                    Aspose.Pdf.Document pageDocument = null;
                    try
                    {
                        pageDocument = new Aspose.Pdf.Document();
                        // pageNumbers[i] picks the PDF page, which is copied into a new one-page
                        // document and saved as PPTX.
                        pageDocument.Pages.Add(pdfFile.Pages[pageNumbers[i]]);
                        pageDocument.Save(pageFile, Aspose.Pdf.SaveFormat.Pptx);
                        pageDocument.FreeMemory();
                        pageDocument.Dispose();
                    }
                    catch (Exception)
                    {
                        if (pageDocument != null)
                        {
                            pageDocument.Dispose();
                        }
                        // If a page cannot be converted, a blank one-page PDF is saved under the
                        // same name instead, so the merge loop still finds a file for this
                        // position.
                        Aspose.Pdf.Document emptyDocument = new Aspose.Pdf.Document();
                        emptyDocument.Pages.Add();
                        emptyDocument.Save(pageFile, Aspose.Pdf.SaveFormat.Pptx);
                        emptyDocument.FreeMemory();
                        emptyDocument.Dispose();
                    }
                }

                StringBuilder failedPages = new StringBuilder();
                StringBuilder convertedPages = new StringBuilder();
                // A fresh presentation is stripped of its default slide and its master shapes so
                // it holds no content of its own before pages are added.
                Presentation partPresentation = new Presentation();
                if (partPresentation.Slides.Count > 0)
                {
                    partPresentation.Slides.RemoveAt(0);
                }
                foreach (IMasterSlide masterSlide in partPresentation.Masters)
                {
                    masterSlide.Shapes.Clear();
                }

                for (int i = partStart; i < partEnd; i++)
                {
                    string pageFile = Path.Combine(TempFolder, string.Format("{0}p{1}.pptx", prefix, i));
                    Presentation pagePresentation = null;
                    try
                    {
                        try
                        {
                            pagePresentation = new Presentation(pageFile);
                            // The first page that loads replaces the empty part presentation, so
                            // the part keeps that page's own masters and layouts. Slides of later
                            // pages are cloned into it.
                            if (partPresentation.Slides.Count == 0)
                            {
                                partPresentation.Dispose();
                                partPresentation = pagePresentation;
                            }
                            else
                            {
                                foreach (ISlide slide in pagePresentation.Slides)
                                {
                                    partPresentation.Slides.AddClone(slide);
                                }
                            }
                            // A page presentation that was adopted as the part must stay open.
                            // Only the others are disposed.
                            if (pagePresentation != partPresentation)
                            {
                                pagePresentation.Dispose();
                            }
                            convertedPages.Append(i + ",");
                        }
                        catch
                        {
                            // Records the selection position of a page file that could not be
                            // loaded or merged. The finally block still deletes that file.
                            failedPages.Append(i + ",");
                        }
                    }
                    finally
                    {
                        if (File.Exists(pageFile))
                        {
                            File.Delete(pageFile);
                        }
                    }
                }

                string[] failedList = null;
                string[] convertedList = null;
                if (failedPages.Length > 0)
                {
                    // The trailing comma is dropped before splitting, so "3,7," becomes ["3",
                    // "7"].
                    failedList = failedPages.Remove(failedPages.Length - 1, 1).ToString().Split(new char[] { ',' });
                }
                if (convertedPages.Length > 0)
                {
                    convertedList = convertedPages.Remove(convertedPages.Length - 1, 1).ToString().Split(new char[] { ',' });
                }

                if (failedList != null)
                {
                    int[] array = failedList.Select(int.Parse).ToArray();
                    for (int index = 0; index < array.Length; index++)
                    {
                        // A blank slide from the first layout is inserted at the position within
                        // the part. For example, a failure at position 32 gives 32 % 30 = 2, the
                        // third slide of part 2.
                        partPresentation.Slides.InsertEmptySlide(array[index] % pageLimit, partPresentation.LayoutSlides[0]);
                    }
                }

                partPresentation.Save(Path.Combine(TempFolder, string.Format("{0}{1}.pptx", prefix, part)), Aspose.Slides.Export.SaveFormat.Pptx);
                partPresentation.Dispose();
                AddStep(stepPercentage);
            }

            // The result starts as an empty presentation, cleared the same way as each part.
            Presentation resultPresentation = new Presentation();
            if (resultPresentation.Slides.Count > 0)
            {
                resultPresentation.Slides.RemoveAt(0);
            }
            foreach (IMasterSlide masterSlide in resultPresentation.Masters)
            {
                masterSlide.Shapes.Clear();
            }

            // The merge progress share is computed from the part count and 0.9, and is added once
            // for each part merged.
            double mergePercentage = GetStepPercentage(partCount, 0.9);
            for (int part = 1; part <= partCount; part++)
            {
                string partFile = Path.Combine(TempFolder, string.Format("{0}{1}.pptx", prefix, part));
                FileStream partStream = new FileStream(partFile, FileMode.Open, FileAccess.Read);
                Presentation partPresentation = new Presentation(partStream);
                // Part 1 becomes the result itself, keeping its masters. Slides of later parts are
                // cloned onto its end, in part order.
                if (part == 1)
                {
                    resultPresentation.Dispose();
                    resultPresentation = partPresentation;
                }
                else
                {
                    foreach (ISlide slide in partPresentation.Slides)
                    {
                        resultPresentation.Slides.AddClone(slide);
                    }
                }
                partStream.Close();
                partStream.Dispose();
                if (partPresentation != resultPresentation)
                {
                    partPresentation.Dispose();
                }
                // Each part file is deleted right after it has been merged.
                if (File.Exists(partFile))
                {
                    File.Delete(partFile);
                }
                AddStep(mergePercentage);
            }

            // Slide size is taken from the PDF's PageInfo. DoNotScale leaves the existing slide
            // content unresized.
            resultPresentation.SlideSize.SetSize((float) pdfFile.PageInfo.Width, (float) pdfFile.PageInfo.Height, SlideSizeScaleType.DoNotScale);
            resultPresentation.Save(option.OutPath, Aspose.Slides.Export.SaveFormat.Pptx);
            resultPresentation.Dispose();
        }
    }
}
