/*
 * Converts Word, PowerPoint and PDF input to an Excel workbook, passing Word and PowerPoint input
 * to the shared ConvertByPdf path. PDF input is converted page by page: each selected page is
 * saved alone as Excel, and that result is copied into a sheet named after the page number. Sheets
 * are grouped into parts of up to 50 pages, and each part is written to a uniquely named temporary
 * .xls file in TempFolder. The parts are then read back in order, merged, deleted and saved to
 * option.OutPath, with progress added once per part in each loop.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SolmeRen.Core.Tools
{
    internal sealed class BnExcelConverter : BnByPdf
    {
        protected sealed override void ConvertFromPpt(Aspose.Slides.Presentation pptFile, Entity.ConvertOption option)
        {
            base.ConvertFromPpt(pptFile, option);
            this.ConvertByPdf(option);
        }

        protected sealed override void ConvertFromWord(Aspose.Words.Document wordFile, Entity.ConvertOption option)
        {
            base.ConvertFromWord(wordFile, option);
            this.ConvertByPdf(option);
        }

        protected sealed override void ConvertFromPdf(Aspose.Pdf.Document pdfFile, Entity.ConvertOption option)
        {
            base.ConvertFromPdf(pdfFile, option);

            Aspose.Pdf.ExcelSaveOptions excelSaveOption = new Aspose.Pdf.ExcelSaveOptions()
            {
                UniformWorksheets = true,
                MinimizeTheNumberOfWorksheets = false
            };
            // Selected pages are split into parts of pageLimit. For example, 120 pages give
            // Ceiling(2.4) = 3 parts, and the last part covers indexes 100 to 119.
            List<int> pageNumbers = SolmeRen.GetSelectedPageNumbers(option.PageRange, pdfFile.Pages.Count);
            int pageLimit = 50;
            int partCount = (int)Math.Ceiling(pageNumbers.Count / (double)pageLimit);
            // An empty selection still yields one part, so one temp file exists for the merge loop
            // to open.
            if (partCount == 0)
            {
                partCount = 1;
            }
            // The GUID prefix keeps these temp names apart from other files in TempFolder, and the
            // merge loop rebuilds the same names.
            string prefix = string.Format("temp{0:N}_", Guid.NewGuid());
            if (!Directory.Exists(this.TempFolder))
            {
                Directory.CreateDirectory(this.TempFolder);
            }
            double stepPercentage = GetStepPercentage(partCount, 0.5);
            for (int i = 1; i <= partCount; i++)
            {
                Aspose.Cells.Workbook excelFile = new Aspose.Cells.Workbook();
                excelFile.Worksheets.Clear();

                FileStream stream = new FileStream(Path.Combine(this.TempFolder, string.Format("{0}{1}.xls", prefix, i)), FileMode.OpenOrCreate, FileAccess.ReadWrite);
                int partStart = (i - 1) * pageLimit;
                int partEnd = (i * pageLimit) > pageNumbers.Count ? pageNumbers.Count : (i * pageLimit);
                // With an empty selection, partEnd would be 0. Forcing it to 1 runs the loop once,
                // where pageNumbers[0] throws and the catch adds a sheet named Sheet1.
                if (partEnd == 0)
                {
                    partEnd = 1;
                }
                for (int j = partStart; j < partEnd; j++)
                {
                    Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document();
                    MemoryStream pageStream = new MemoryStream();
                    try
                    {
                        // The page is copied into a one-page document and saved as Excel through a
                        // memory stream, and the first sheet of that workbook is copied into this
                        // page's sheet.
                        Aspose.Pdf.Page page = pdfFile.Pages[pageNumbers[j]];
                        pdfDoc.Pages.Add(page);
                        pdfDoc.Save(pageStream, excelSaveOption);
                        pageStream.Position = 0;
                        Aspose.Cells.Workbook pageWorkbook = new Aspose.Cells.Workbook(pageStream);
                        excelFile.Worksheets.Add(pageNumbers[j].ToString());
                        // The index j - partStart assumes one sheet was added for each earlier
                        // page of this part. For example, page index 53 in part 2 maps to sheet 3.
                        excelFile.Worksheets[j - partStart].Copy(pageWorkbook.Worksheets[0]);
                        pageWorkbook.Dispose();
                        page.FreeMemory();
                        page.Dispose();
                    }
                    catch (Exception)
                    {
                        // A failed page still gets a blank sheet, unless Add already ran before
                        // the failure. This keeps the sheet count in step with j - partStart.
                        if (excelFile.Worksheets.Count < j - partStart + 1)
                        {
                            excelFile.Worksheets.Add(j < pageNumbers.Count ? pageNumbers[j].ToString() : "Sheet1");
                        }
                    }
                    finally
                    {
                        pdfDoc.FreeMemory();
                        pdfDoc.Dispose();
                    }
                    pageStream.Close();
                    pageStream.Dispose();
                }
                try
                {
                    excelFile.Save(stream, Aspose.Cells.SaveFormat.Auto);
                }
                finally
                {
                    stream.Close();
                }
                stream.Dispose();
                this.AddStep(stepPercentage);
            }

            // Each part's sheets are copied in order under their page-number names, and the temp
            // file is deleted once it has been read.
            Aspose.Cells.Workbook resultFile = new Aspose.Cells.Workbook();
            resultFile.Worksheets.Clear();
            double mergePercentage = GetStepPercentage(partCount, 0.9);
            for (int i = 1; i <= partCount; i++)
            {
                string path = Path.Combine(this.TempFolder, string.Format("{0}{1}.xls", prefix, i));
                FileStream partStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook(partStream);
                for (int n = 0; n < workbook.Worksheets.Count; n++)
                {
                    string sheetName = workbook.Worksheets[n].Name;
                    resultFile.Worksheets.Add(sheetName);
                    resultFile.Worksheets[sheetName].Copy(workbook.Worksheets[n]);
                }
                partStream.Close();
                partStream.Dispose();
                workbook.Dispose();
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                this.AddStep(mergePercentage);
            }

            resultFile.Save(option.OutPath);
        }
    }
}
