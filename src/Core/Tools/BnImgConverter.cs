/*
 * Renders selected pages of a PDF to PNG files at 300 DPI, reporting progress as it goes. Excel,
 * PowerPoint and Word inputs run their base handling and are then passed to ConvertByPdf.
 */
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using SolmeRen.Core.Entity;
using System;
using System.IO;

namespace SolmeRen.Core.Tools
{
    internal sealed class BnImgConverter : BnByPdf
    {
        protected override void ConvertFromPdf(Document pdfFile, ConvertOption option)
        {
            base.ConvertFromPdf(pdfFile, option);

            // If the page range selects no page, nothing is rendered or written.
            var dumpPage = SolmeRen.GetSelectedPageNumbers(option.PageRange, pdfFile.Pages.Count);
            var resolution = new Resolution(300);
            var pngDevice = new PngDevice(resolution);

            if (dumpPage.Count == 0)
                return;

            var selectPageNumbers = SolmeRen.GetSelectedPageNumbers(option.PageRange, pdfFile.Pages.Count);
            var extension = Path.GetExtension(option.OutPath);
            // Each page adds an equal share of 0.9 of the progress.
            var stepForPage = GetStepPercentage(selectPageNumbers.Count, 0.9);

            for (var index = 0; index < selectPageNumbers.Count; index++)
            {
                var selectPageNumber = selectPageNumbers[index];

                // The first page keeps OutPath as given, and later pages get the loop index
                // appended. For example, with "out.png" and three pages the files are out.png,
                // out_1.png and out_2.png.
                var savePath = "";
                if (index == 0)
                    savePath = option.OutPath;
                else
                    savePath = string.Format("{0}_{1}{2}", Path.ChangeExtension(option.OutPath, null), index, extension);

                // The PNG device is used for every page, whatever extension OutPath has.
                pngDevice.Process(pdfFile.Pages[selectPageNumber], savePath);
                AddStep(stepForPage);
            }
        }

        protected override void ConvertFromExcel(Aspose.Cells.Workbook excelFile, ConvertOption option)
        {
            base.ConvertFromExcel(excelFile, option);

            // Converts the input through ConvertByPdf.
            this.ConvertByPdf(option);
        }

        protected override void ConvertFromPpt(Aspose.Slides.Presentation pptFile, ConvertOption option)
        {
            base.ConvertFromPpt(pptFile, option);

            this.ConvertByPdf(option);
        }

        protected override void ConvertFromWord(Aspose.Words.Document wordFile, ConvertOption option)
        {
            base.ConvertFromWord(wordFile, option);

            this.ConvertByPdf(option);
        }
    }
}
