/*
 * Opens the input PDF, with its password if one is given, and copies the selected pages into a new
 * document. When no pages are selected, it works on the source itself. It then optimizes resources
 * with image compression and saves the result to the output path. Progress is reported as 20 at
 * the start, stepped per copied page, and 100 at the end. Any exception reports -1 and is logged
 * rather than rethrown, and the finally block disposes whatever documents were opened.
 */
using System;
using System.Collections.Generic;
using Aspose.Pdf;

namespace SolmeRen.Core.Tools
{
    internal class ComopressConvert : SolmeRen
    {
        public override void Convert(Entity.ConvertOption o)
        {
            Document source = null;
            Document document = null;
            try
            {
                OnProcessUpdatedEvent(20);
                string inputFile = o.InputFile;
                string destPath = o.OutPath;
                // A null or empty FilePwd is turned into an empty string, so files without a
                // password open with "".
                source = new Document(inputFile, string.IsNullOrEmpty(o.FilePwd) ? "" : o.FilePwd);
                document = new Document();
                var pages = source.Pages.Count;
                List<int> selectedPageNumbers = GetSelectedPageNumbers(o.PageRange, pages);

                // A null or empty selection falls back to optimizing the whole source document.
                if (selectedPageNumbers != null && selectedPageNumbers.Count >= 1)
                {
                    var step = GetStepPercentage(selectedPageNumbers.Count, 0.9);
                    foreach (var num in selectedPageNumbers)
                    {
                        document.Pages.Add(source.Pages[num]);
                        AddStep(step);
                    }
                }
                else
                {
                    // From here both variables refer to one object, which is why the finally block
                    // disposes source only when it differs from document.
                    document = source;
                }

				// ImageQuality 30 applies to the recompressed images, while UnembedFonts false
				// keeps fonts in the saved file.
				document.OptimizeResources(new Document.OptimizationOptions()
				{
					LinkDuplcateStreams = true,
					RemoveUnusedObjects = true,
					RemoveUnusedStreams = true,
					AllowReusePageContent = true,
					UnembedFonts = false,
					CompressImages = true,
					ImageQuality = 30
				});

				document.Save(destPath);
                document.FreeMemory();
                document.Dispose();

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
                if (source != null && source != document)
                {
                    source.Dispose();
                }
            }
        }
    }
}
