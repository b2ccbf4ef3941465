/*
 * Opens the input PDF with the given password, removes its encryption and saves it to the output
 * path. It reports progress 20 and then 100, or -1 with the exception logged if any step throws.
 */
using System;
using Aspose.Pdf;

namespace SolmeRen.Core.Tools
{
    internal class DecryptConvert : SolmeRen
    {
        public override void Convert(Entity.ConvertOption o)
        {
            try
            {
                OnProcessUpdatedEvent(20);
                using (var document = new Document(o.InputFile, o.FilePwd))
                {
                    document.Decrypt();
                    document.Save(o.OutPath);
                    document.FreeMemory();
                    document.Dispose();
                    OnProcessUpdatedEvent(100);
                }
            }
            catch (Exception e)
            {
                OnProcessUpdatedEvent(-1);
                _bnLogger.Err(e.ToString());
            }
        }
    }
}
