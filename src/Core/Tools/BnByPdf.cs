/*
 * Converts input by first rendering it to a temporary PDF with BnPdfConverter, then reopening that
 * PDF and handing it to the ConvertFromPdf hook, so the output follows the intermediate PDF.
 * Dispose releases the reopened PDF and deletes the temporary file.
 */
using SolmeRen.Core.Entity;
using System;
namespace SolmeRen.Core.Tools
{
    internal class BnByPdf : SolmeRen
    {
        private Aspose.Pdf.Document _pdfFile;
        private string _tempPdfPath;

        protected void ConvertByPdf(ConvertOption option)
        {
            // A GUID name gives each call its own temporary file.
            var tempOutPath = System.IO.Path.Combine(TempFolder, string.Format("{0}.pdf", Guid.NewGuid()));
            _tempPdfPath = tempOutPath;
            var tempOption = new ConvertOption();
            tempOption.InputFile = option.InputFile;
            tempOption.OutPath = tempOutPath;
            tempOption.FilePwd = option.FilePwd;
            tempOption.PageRange = option.PageRange;
            tempOption.WaterText = option.WaterText;
            tempOption.WaterType = option.WaterType;
            using (var pdfConverter = new BnPdfConverter())
            {
                //这里采用以pdf中间文件,重复加载两次的方式更符合所见即所得的方式
                pdfConverter.Convert(tempOption);
                // From here on, the caller's option points at the temporary PDF instead of the
                // original input.
                option.InputFile = tempOutPath;
            }
            _pdfFile = new AsposeFile(tempOption.OutPath, option.FilePwd).PdfFile;
            if (_pdfFile == null)
                return;
            ConvertFromPdf(_pdfFile, option);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_pdfFile == null)
                return;
            _pdfFile.Dispose();
            // The temporary file is deleted only when the intermediate PDF was opened.
            System.IO.File.Delete(_tempPdfPath);
        }
    }
}
