/*
 * Converts Word, Excel and PowerPoint documents to PDF by saving each into a memory stream. The
 * stream is reloaded as an Aspose.Pdf document in PdfoutFile, pages outside the requested range
 * are deleted, and the result is written to OutPath when one is given. DWG drawings skip this
 * path: Aspose.CAD rasterizes the file at InputFile straight to OutPath, with no page filtering.
 * Each conversion catches any exception, logs it and returns without rethrowing. Dispose releases
 * PdfoutFile.
 */
using Aspose.CAD;
using Aspose.CAD.ImageOptions;
using Aspose.Pdf;
using Aspose.Words.Saving;
using SolmeRen.Core.Entity;

using System;
using System.IO;
using Image = Aspose.CAD.Image;

namespace SolmeRen.Core.Tools
{
    internal sealed class BnPdfConverter : SolmeRen
    {
        public int IntResult;
        /// <summary>
        /// Holds the last PDF built by SaveAsPdf, so a caller can use it even when no OutPath is
        /// set. It is released in Dispose.
        /// </summary>
        public Document PdfoutFile;
        protected override void ConvertFromWord(Aspose.Words.Document wordFile, ConvertOption option)
        {
            base.ConvertFromWord(wordFile, option);

            // A null Word document is skipped silently.
            if (wordFile == null)
                return;

            try
            {
                var totalPageCount = wordFile.PageCount;
                // A document that reports zero pages produces no output.
                if (totalPageCount == 0)
                    return;

                // Builds PDF 1.5 output with every font embedded, images stored as JPEG at full
                // quality, and text left uncompressed.
                var saveOptions =
                    new Aspose.Words.Saving.PdfSaveOptions
                    {
                        SaveFormat = Aspose.Words.SaveFormat.Pdf,
                        Compliance = PdfCompliance.Pdf15,
                        CreateNoteHyperlinks = true,
                        JpegQuality = 100,
                        ExportDocumentStructure = true,
                        FontEmbeddingMode = PdfFontEmbeddingMode.EmbedAll,
                        ImageCompression = PdfImageCompression.Jpeg,
                        TextCompression = PdfTextCompression.None
                    };
                SaveAsPdf(memoryStream => wordFile.Save(memoryStream, saveOptions), option);
            }
            catch (Exception ex)
            {
                _bnLogger.Err(ex.ToString());
            }
        }

        protected override void ConvertFromExcel(Aspose.Cells.Workbook excelFile, ConvertOption option)
        {
            base.ConvertFromExcel(excelFile, option);

            try
            {
                SaveAsPdf(memoryStream => excelFile.Save(memoryStream, Aspose.Cells.SaveFormat.Pdf), option);
            }
            catch (Exception ex)
            {
                _bnLogger.Err(ex.ToString());
            }
        }

        protected override void ConvertFromPpt(Aspose.Slides.Presentation pptFile, ConvertOption option)
        {
            base.ConvertFromPpt(pptFile, option);

            try
            {
                SaveAsPdf(memoryStream => pptFile.Save(memoryStream, Aspose.Slides.Export.SaveFormat.Pdf), option);
            }
            catch (Exception ex)
            {
                _bnLogger.Err(ex.ToString());
            }
        }

        /// <summary>
        /// The save delegate writes the source format as PDF into the stream, which is then loaded
        /// as a PDF document so pages can be removed.
        /// </summary>
        private void SaveAsPdf(Action<MemoryStream> save, ConvertOption option)
        {
            var memoryStream = new MemoryStream();
            save(memoryStream);
            PdfoutFile = new Document(memoryStream);

            memoryStream.Flush();

            // Finds the page numbers that the range does not select. These are deleted in one
            // call, and only when there is at least one.
            var removePageNumber =
                SolmeRen.GetUnSelectedPageNumbers(option.PageRange, PdfoutFile.Pages.Count);

            if (removePageNumber.Count > 0)
                PdfoutFile.Pages.Delete(removePageNumber.ToArray());

            // With no OutPath, the trimmed PDF stays only in PdfoutFile.
            if (string.IsNullOrEmpty(option.OutPath))
                return;

            PdfoutFile.Save(option.OutPath);
        }

        protected override void ConvertFromDwg(ConvertOption option)
        {
            try
            {
                using (var image = Image.Load(option.InputFile))
                {
                    // Draws the drawing on a 1600 by 1600 page with a white background before
                    // writing it as PDF.
                    var rasterizationOptions = new CadRasterizationOptions()
                    {
                        PageWidth = 1600,
                        PageHeight = 1600,
                        BackgroundColor = Aspose.CAD.Color.White
                    };

                    var pdfOptions = new PdfOptions
                    {
                        VectorRasterizationOptions = rasterizationOptions
                    };

                    image.Save(option.OutPath, pdfOptions);
                }
            }
            catch (Exception ex)
            {
                _bnLogger.Err(ex.ToString());
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // PdfoutFile is null when no Word, Excel or PowerPoint conversion reached SaveAsPdf.
            if (PdfoutFile == null)
                return;

            PdfoutFile.Dispose();
        }
    }
}
