/*
 * Copies the selected pages of the input PDF, in the order of the selection list, into a new
 * document and saves it to the output path. Progress goes from 20 toward 90 in equal per-page
 * steps and then to 100. Any exception reports -1 and is logged, and the finally block disposes
 * both documents.
 */
using System;
using Aspose.Pdf;

namespace SolmeRen.Core.Tools
{
    internal class SplitConvert : SolmeRen
    {
        public override void Convert(Entity.ConvertOption o)
        {
            Document document = null;
            Document tmp = null;
            try
            {
                OnProcessUpdatedEvent(20);
                document = new Document();
                tmp = new Document(o.InputFile, o.FilePwd);
                var selectedPageNumbers = GetSelectedPageNumbers(o.PageRange, tmp.Pages.Count);
                double progress = 20;
                // The 70 points between 20 and 90 are split per page. For example, 14 pages give a
                // step of 5, so the reports are 25, 30 and so on up to 90.
                var step = (100 - progress - 10)/(selectedPageNumbers.Count*1.0);

                selectedPageNumbers.ForEach(x =>
                {
                    document.Pages.Add(tmp.Pages[x]);
                    progress += step;
                    OnProcessUpdatedEvent((int) progress);
                });

                // When no page was copied nothing is written, but 100 is still reported.
                if (document.Pages.Count > 0)
                {
                    document.Save(o.OutPath);
                    document.FreeMemory();
                    document.Dispose();
                }

                OnProcessUpdatedEvent(100);
            }
            catch (Exception e)
            {
                OnProcessUpdatedEvent(-1);
                _bnLogger.Err(e.ToString());
            }
            finally
            {
                if (document != null)
                {
                    document.Dispose();
                }
                if (tmp != null)
                {
                    tmp.Dispose();
                }
            }
        }
    }
}
