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
            int num = 30;
            var list = SolmeRen.GetSelectedPageNumbers(option.PageRange, pdfFile.Pages.Count);
            int num4 = (int) Math.Ceiling(list.Count / (double) num);
            string tempdir3 = TempFolder;
            string prefix = string.Format("temp{0:N}_", Guid.NewGuid());
            double stepPercentage = GetStepPercentage(num4, 0.5);

            for (int part = 1; part <= num4; part++)
            {
                int num15 = (part - 1) * num;
                int num16 = (part * num <= list.Count) ? (part * num) : list.Count;

                for (int i = num15; i < num16; i++)
                {
                    string outPath11 = Path.Combine(tempdir3, string.Format("{0}p{1}.pptx", prefix, i));
                    Aspose.Pdf.Document document4 = null;
                    try
                    {
                        document4 = new Aspose.Pdf.Document();
                        document4.Pages.Add(pdfFile.Pages[list[i]]);
                        document4.Save(outPath11, Aspose.Pdf.SaveFormat.Pptx);
                        document4.FreeMemory();
                        document4.Dispose();
                    }
                    catch (Exception)
                    {
                        if (document4 != null)
                        {
                            document4.Dispose();
                        }
                        Aspose.Pdf.Document document6 = new Aspose.Pdf.Document();
                        document6.Pages.Add();
                        document6.Save(outPath11, Aspose.Pdf.SaveFormat.Pptx);
                        document6.FreeMemory();
                        document6.Dispose();
                    }
                }

                StringBuilder failedPages = new StringBuilder();
                StringBuilder convertedPages = new StringBuilder();
                Presentation presentation9 = new Presentation();
                if (presentation9.Slides.Count > 0)
                {
                    presentation9.Slides.RemoveAt(0);
                }
                foreach (IMasterSlide masterSlide in presentation9.Masters)
                {
                    masterSlide.Shapes.Clear();
                }

                for (int i = num15; i < num16; i++)
                {
                    string pageFile = Path.Combine(tempdir3, string.Format("{0}p{1}.pptx", prefix, i));
                    Presentation pagePresentation = null;
                    try
                    {
                        try
                        {
                            pagePresentation = new Presentation(pageFile);
                            if (presentation9.Slides.Count == 0)
                            {
                                presentation9.Dispose();
                                presentation9 = pagePresentation;
                            }
                            else
                            {
                                foreach (ISlide slide in pagePresentation.Slides)
                                {
                                    presentation9.Slides.AddClone(slide);
                                }
                            }
                            if (pagePresentation != presentation9)
                            {
                                pagePresentation.Dispose();
                            }
                            convertedPages.Append(i + ",");
                        }
                        catch
                        {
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
                        presentation9.Slides.InsertEmptySlide(array[index] % num, presentation9.LayoutSlides[0]);
                    }
                }

                presentation9.Save(Path.Combine(tempdir3, string.Format("{0}{1}.pptx", prefix, part)), Aspose.Slides.Export.SaveFormat.Pptx);
                presentation9.Dispose();
                AddStep(stepPercentage);
            }

            Presentation presentation27 = new Presentation();
            if (presentation27.Slides.Count > 0)
            {
                presentation27.Slides.RemoveAt(0);
            }
            foreach (IMasterSlide masterSlide3 in presentation27.Masters)
            {
                masterSlide3.Shapes.Clear();
            }

            double mergePercentage = GetStepPercentage(num4, 0.9);
            for (int part = 1; part <= num4; part++)
            {
                string partFile = Path.Combine(tempdir3, string.Format("{0}{1}.pptx", prefix, part));
                FileStream partStream = new FileStream(partFile, FileMode.Open, FileAccess.Read);
                Presentation presentation16 = new Presentation(partStream);
                if (part == 1)
                {
                    presentation27.Dispose();
                    presentation27 = presentation16;
                }
                else
                {
                    foreach (ISlide slide8 in presentation16.Slides)
                    {
                        presentation27.Slides.AddClone(slide8);
                    }
                }
                partStream.Close();
                partStream.Dispose();
                if (presentation16 != presentation27)
                {
                    presentation16.Dispose();
                }
                if (File.Exists(partFile))
                {
                    File.Delete(partFile);
                }
                AddStep(mergePercentage);
            }

            presentation27.SlideSize.SetSize((float) pdfFile.PageInfo.Width, (float) pdfFile.PageInfo.Height, SlideSizeScaleType.DoNotScale);
            presentation27.Save(option.OutPath, Aspose.Slides.Export.SaveFormat.Pptx);
            presentation27.Dispose();
        }
    }
}
