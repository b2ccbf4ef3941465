/*
 * Writes the text of a PDF's selected pages to a plain text file. For Excel, PowerPoint and Word
 * input it runs the base handler and then the inherited ConvertByPdf.
 */
using System;
using System.Collections.Generic;
using System.IO;

using SolmeRen.Core.Entity;

using Aspose.Words;
using Aspose.Pdf;
using Aspose.Slides;
using Aspose.Cells;


namespace SolmeRen.Core.Tools
{
    /// <summary>
    /// 文本转换器
    /// </summary>
    internal sealed class BnTextConverter : BnByPdf
    {
        protected override void ConvertFromPdf(Aspose.Pdf.Document pdfFile, ConvertOption option)
        {
            base.ConvertFromPdf(pdfFile, option);
            var pageNumbers = SolmeRen.GetSelectedPageNumbers(option.PageRange, pdfFile.Pages.Count);

            WriteTXT(pdfFile, option.OutPath, pageNumbers);
        }

        /// <summary>
        /// StreamWriter creates or overwrites outPath. Pages are read in selection order with a
        /// TextAbsorber, and each page's text ends with a line break.
        /// </summary>
        private void WriteTXT(Aspose.Pdf.Document pdfFile, string outPath, List<int> pageNumbers)
        {

            TextWriter textWriter = new StreamWriter(outPath);

            for (int i = 0; i < pageNumbers.Count; i++)
            {
                // A page whose extraction throws is skipped without any marker, so the file can
                // hold fewer page blocks than pageNumbers has entries.
                try
                {
                    Aspose.Pdf.Text.TextAbsorber textAbsorber = new Aspose.Pdf.Text.TextAbsorber();
                    pdfFile.Pages[pageNumbers[i]].Accept(textAbsorber);
                    textWriter.WriteLine(textAbsorber.Text);
                }
                catch
                {
                }
            }

            // The writer is closed only after the loop, since every page writes into the same
            // stream.
            textWriter.Close();
            textWriter.Dispose();
        }

        /// <summary>
        /// Each non-PDF override runs its base handling and then passes the same option to the
        /// inherited ConvertByPdf.
        /// </summary>
        protected override void ConvertFromExcel(Workbook excelFile, ConvertOption option)
        {
            base.ConvertFromExcel(excelFile, option);
            this.ConvertByPdf(option);
        }

        protected override void ConvertFromPpt(Presentation pptFile, ConvertOption option)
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
