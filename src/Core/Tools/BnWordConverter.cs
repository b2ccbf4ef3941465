/*
 * Converts Excel, PowerPoint and PDF input to Word, reporting progress through AddStep with
 * GetStepPercentage. Excel and PowerPoint run the inherited step and then ConvertByPdf with the
 * same option. For PDFs, option.Mode chooses the engine. Mode 0 uses Aspose.Pdf: it splits the
 * selected pages into temporary 50-page PDFs and converts each page on its own to DOCX. It joins
 * those pages into one DOCX per chunk, then merges the chunks into the output file. Any other mode
 * hands the input file to the BCL PDF2Word engine, whose per-page callback drives progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Pdf;

namespace SolmeRen.Core.Tools
{
    using BCL = global::SolmeRen.BCL;
    class BnWordConverter:BnByPdf
    {

        protected override void ConvertFromExcel(Aspose.Cells.Workbook excelFile, Entity.ConvertOption option)
        {
            base.ConvertFromExcel(excelFile,option);
            // The inherited conversion runs first, then ConvertByPdf continues with the same
            // option object.
            ConvertByPdf(option);
        }

        protected override void ConvertFromPpt(Aspose.Slides.Presentation pptFile, Entity.ConvertOption option)
        {
            base.ConvertFromPpt(pptFile, option);
            ConvertByPdf(option);
        }

        protected override void ConvertFromPdf(Document pdfFile, Entity.ConvertOption option)
        {
            base.ConvertFromPdf(pdfFile, option);
            // Mode 0 converts the already loaded pdfFile; any other value uses the BCL engine,
            // which reads option.InputFile from disk instead.
            if (option.Mode == 0) 
                ConvertFromPdfDefault(pdfFile,option);
            else
                ConvertFromPdfBcl(option);
        }

        private void ConvertFromPdfBcl(Entity.ConvertOption option)
        {
            string LKey = new BnConfig().GetBCLLicense();
            // The license string from BnConfig is decrypted through BnHelper before it is assigned
            // to the engine.
            BCL.Word.PDF2Word pdf = new BCL.Word.PDF2Word() { LicenseKey = new BnHelper().Decrypt(LKey, "<RSAKeyValue>RSA_PRIVATE_KEY_PLACEHOLDER</RSAKeyValue>") };
            // The handler is attached before ConvertToWord so progress is reported for every page.
            pdf.OnPageStart += new BCL.Word.PDF2Word.OnPageStartEventHandler(pdf2Word_OnPageStart);            
            try
            {
                // A null FilePwd is passed as an empty string; the finally block disposes the
                // engine even if conversion throws.
                pdf.ConvertToWord(option.InputFile, option.OutPath, option.FilePwd ?? "");
            }
            finally
            {
                pdf.Dispose();
            }
 
        }

        private BCL.Word.cnvResponse pdf2Word_OnPageStart(int PageNumber, int PageCount, string FileName)
        {
            Console.WriteLine("{0}/{1}|{2}", PageNumber, PageCount, FileName);
            // The first argument counts the pages still to go, including the current one: page 3
            // of 10 gives 10 - 3 + 1 = 8.
            double p = GetStepPercentage((PageCount - PageNumber + 1), 0.9);                
            AddStep(p);
            // Always tells the engine to keep converting; this handler never cancels.
            return BCL.Word.cnvResponse.CNV_CONTINUE;
        }

        private void ConvertFromPdfDefault(Document pdfFile, Entity.ConvertOption option)
        {
            base.ConvertFromPdf(pdfFile, option);
            DocSaveOptions docSaveOption = new DocSaveOptions();
            docSaveOption.Format = DocSaveOptions.DocFormat.DocX;
            docSaveOption.RecognizeBullets = false;    //是否识别项目符号
            //是否在行尾添加回车符
            docSaveOption.AddReturnToLineEnd = true;
            //是否合并背景色相同且空间距离小于5像素的图片
            docSaveOption.TryMergeAdjacentSameBackgroundImages = false;
            //Processing Mode. Possible to chose to reflow text into lines or to preserve
            docSaveOption.Mode = DocSaveOptions.RecognitionMode.Flow;
            docSaveOption.ImageResolutionX = 300;
            docSaveOption.ImageResolutionY = 300;
            // The returned numbers are used as indexes into pdfFile.Pages, so they follow that
            // collection's numbering.
            List<int> pageNumbers = SolmeRen.GetSelectedPageNumbers(option.PageRange, pdfFile.Pages.Count);

            Aspose.Words.Document emptyWord = new Aspose.Words.Document();
            int maxPerFile = 50;
            int pdfTotalPage = pageNumbers.Count;
            // Example: 120 selected pages give ceil(120 / 50) = 3 chunks of 50, 50 and 20 pages.
            int fileTotalCount = (int)Math.Ceiling((double)pdfTotalPage / maxPerFile);
            // A unique prefix per run; chunk files are named prefix + "pdf_N.pdf" and prefix +
            // "N.docx", and later loops rebuild the same names.
            string outFileTempPath = Path.Combine(TempFolder, string.Format("temp{0:N}_", Guid.NewGuid()));
            if (!Directory.Exists(TempFolder))
            {
                Directory.CreateDirectory(TempFolder);
            }
            // Each phase reports one step per chunk: 0.3 while splitting, 0.5 while converting,
            // 0.9 while merging.
            double step1Percentage = GetStepPercentage(fileTotalCount, 0.3);

            int fileNumber = 1, index = 0;

            double step2Percentage = GetStepPercentage(fileTotalCount, 0.5);
            #region 按每50页拆分PDF文档
            while (index < fileTotalCount)
            {
                Document partPdf = new Document();
                int startIndex = index * maxPerFile;//每个文件的起始页
                // The last chunk stops at the total: for index 2 of 120 pages, the loop covers 100
                // to 119.
                int forMax = (index + 1) * maxPerFile <= pdfTotalPage ? (index + 1) * maxPerFile : pdfTotalPage;//循环的最大值
                for (int i = startIndex; i < forMax; i++)
                {
                    // A page that cannot be fetched or added is skipped, so a chunk can hold fewer
                    // than 50 pages.
                    try
                    {
                        Page p = pdfFile.Pages[pageNumbers[i]];
                        partPdf.Pages.Add(p);
                        p.FreeMemory();
                        p.Dispose();
                    }
                    catch
                    {
                        //不合法的页码不加入
                    }
                }
                partPdf.Save(string.Format("{0}pdf_{1}.pdf", outFileTempPath, fileNumber));
                partPdf.FreeMemory();
                partPdf.Dispose();
                AddStep(step1Percentage);
                fileNumber++; index++;
            }
            #endregion
            fileNumber = 1;
            Aspose.Words.Document partWord = new Aspose.Words.Document();
            #region 第二个循环的作用是将拆分出来的PDF文件转换为Word
            while (fileNumber <= fileTotalCount)
            {
                // partWord is reused for every chunk, so all nodes are removed first; otherwise
                // each chunk's DOCX would contain every earlier chunk too.
                var nodes = partWord.ChildNodes.GetEnumerator();
                while (nodes.MoveNext())
                {
                    ((Aspose.Words.Node)nodes.Current).Remove();
                }
                partWord.RemoveAllChildren();
                Document filePdf = new Document(string.Format("{0}pdf_{1}.pdf", outFileTempPath, fileNumber));
                int filetotalPageCount = filePdf.Pages.Count;
                string outWordPath = string.Format("{0}{1}.docx", outFileTempPath, fileNumber);

                // Each chunk gets its own path from the unique prefix, so the file does not exist
                // beforehand.
                FileStream fs = new FileStream(outWordPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                Document pagePdf = new Document();
                for (int i = 1; i <= filetotalPageCount; i++)
                {
                    // pagePdf holds only one page at a time, which keeps each Word conversion to a
                    // single page.
                    pagePdf.Pages.Delete();
                    Page p = filePdf.Pages[i];
                    pagePdf.Pages.Add(p);
                    // Initial capacity of 8 MB; the stream still grows if a page needs more.
                    System.IO.MemoryStream pageStream = new System.IO.MemoryStream(1024 * 1024 * 8);
                    try
                    {
                        pagePdf.Save(pageStream, docSaveOption);
                        pagePdf.FreeMemory();
                    }
                    catch
                    {
                        // If a page fails to convert, an empty Word document stands in for it, so
                        // one bad page does not stop the chunk.
                        emptyWord.Save(pageStream, Aspose.Words.SaveFormat.Docx);
                    }
                    // The stream must be rewound after saving, or loading would start at its end.
                    pageStream.Position = 0;
                    Aspose.Words.Document tempWord = new Aspose.Words.Document(pageStream);
                    // KeepSourceFormatting keeps each page's own styles instead of mapping them
                    // onto partWord's styles.
                    partWord.AppendDocument(tempWord, Aspose.Words.ImportFormatMode.KeepSourceFormatting);
                    pageStream.Close();
                    pageStream.Dispose();
                    p.FreeMemory();
                }
                partWord.Save(fs, Aspose.Words.SaveFormat.Docx);
                fs.Flush();
                fs.Close();
                fs.Dispose();
                filePdf.FreeMemory();
                filePdf.Dispose();
                pagePdf.FreeMemory();
                pagePdf.Dispose();
                AddStep(step2Percentage);
                fileNumber++;
            }
            #endregion
            #region 处理原始文件
            // The result starts fully empty, so the output holds only the appended chunk content.
            Aspose.Words.Document resultWord = new Aspose.Words.Document();
            var it = resultWord.ChildNodes.GetEnumerator();
            while (it.MoveNext())
            {
                ((Aspose.Words.Node)it.Current).Remove();
            }
            resultWord.RemoveAllChildren();
            var percent = GetStepPercentage(fileTotalCount, 0.9);
            #endregion
            fileNumber = 1;
            #region 将得到的DOCX文档合并为一个文档
            while (fileNumber <= fileTotalCount)
            {
                string inWordPath = string.Format("{0}{1}.docx", outFileTempPath, fileNumber);
                string inPdfPath = string.Format("{0}pdf_{1}.pdf", outFileTempPath, fileNumber);
                FileStream fs = new FileStream(inWordPath, FileMode.Open, FileAccess.Read);
                Aspose.Words.Document savedPartWord = new Aspose.Words.Document(fs);
                resultWord.AppendDocument(savedPartWord, Aspose.Words.ImportFormatMode.KeepSourceFormatting);
                fs.Close();
                fs.Dispose();
                //删除中间文件
                if (File.Exists(inWordPath))
                {
                    File.Delete(inWordPath);
                }
                if (File.Exists(inPdfPath))
                {
                    File.Delete(inPdfPath);
                }
                AddStep(percent);
                fileNumber++;
            }
            #endregion
            // A ".doc" extension, in any letter case, is saved in the legacy binary format;
            // otherwise Aspose.Words picks the format from the extension.
            if (option.OutPath.ToLower().EndsWith(".doc"))
            {
                resultWord.Save(option.OutPath, Aspose.Words.SaveFormat.Doc);
            }
            else
                resultWord.Save(option.OutPath);

        }


    }
}
