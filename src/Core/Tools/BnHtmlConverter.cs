/*
 * Converts PDF, Word, PowerPoint and Excel input to HTML, sending non-PDF input through the shared
 * ConvertByPdf path. For PDF input, unselected pages are removed from the given document. The
 * document is then saved as HTML on a worker thread while the calling thread polls and adds
 * progress. Any exception from the save is captured on the worker and thrown again on the calling
 * thread after it has joined.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace SolmeRen.Core.Tools
{
    internal sealed class BnHtmlConverter : BnByPdf
    {
        protected sealed override void ConvertFromPdf(Aspose.Pdf.Document pdfFile, Entity.ConvertOption option)
        {
            base.ConvertFromPdf(pdfFile, option);

            // Deleting pages changes the passed-in document itself, so only the selected pages are
            // saved.
            List<int> unselectedPages = SolmeRen.GetUnSelectedPageNumbers(option.PageRange, pdfFile.Pages.Count);
            if (unselectedPages.Count > 0)
            {
                pdfFile.Pages.Delete(unselectedPages.ToArray());
            }

            string fileOutPath, folderOutPath;
            fileOutPath = option.OutPath;
            folderOutPath = Path.GetDirectoryName(option.OutPath);

            FileToHTML(pdfFile, fileOutPath, folderOutPath);
            pdfFile.FreeMemory();
        }

        void FileToHTML(Aspose.Pdf.Document pdfFile, string fileOutPath, string folderOutPath)
        {
            ThreadPar par = new ThreadPar();
            par.outfilePath = fileOutPath;
            par.pdfDochtml = pdfFile;

            Thread thread = new Thread(new ThreadStart(par.pdf_to_html_callback));
            thread.Start();

            int count = pdfFile.Pages.Count;

            // When no pages are left, the save is only awaited and the progress loop is skipped.
            if (count == 0) { thread.Join(); return; }

            // The polled folder name comes from the output path; for example, out.html gives
            // out_files.
            string filesFolder = fileOutPath.Replace(".html", "_files");
            // Polling stops when the worker ends or style.css appears in that folder, and each
            // one-second tick adds one progress step.
            while (thread.IsAlive && (!Directory.Exists(filesFolder) || Directory.GetFiles(filesFolder, "style.css").Length == 0))
            {
                Thread.Sleep(1000);
                var stepPercentage = GetStepPercentage(100, 0.9);
                this.AddStep(stepPercentage);
            }
            // Join ensures error is read only after the save has returned or thrown.
            thread.Join();
            if (par.error != null)
            {
                throw par.error;
            }
        }

        protected sealed override void ConvertFromExcel(Aspose.Cells.Workbook excelFile, Entity.ConvertOption option)
        {
            base.ConvertFromExcel(excelFile, option);
            this.ConvertByPdf(option);
        }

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

        /// <summary>
        /// Carries the document and output path into the worker thread, and holds the save's
        /// exception for the caller to read after Join.
        /// </summary>
        public class ThreadPar
        {
            private string _outfilePath;

            public string outfilePath
            {
                get
                {
                    return _outfilePath;
                }

                set
                {
                    _outfilePath = value;
                }
            }

            private Aspose.Pdf.Document _pdfDochtml;

            public Aspose.Pdf.Document pdfDochtml
            {
                get
                {
                    return _pdfDochtml;
                }

                set
                {
                    _pdfDochtml = value;
                }
            }

            public Exception error { get; private set; }

            /// <summary>
            /// Runs on the worker thread and catches every exception from the save, so none goes
            /// unhandled on the background thread; the exception is stored in error instead.
            /// </summary>
            public void pdf_to_html_callback()
            {
                try
                {
                    this.pdfDochtml.Save(outfilePath, Aspose.Pdf.SaveFormat.Html);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }
        }
    }
}
