/*
 * Opens the PDF, makes sure the output directory exists, and saves each image resource of the
 * selected pages as its own file in the format named by ImageType. Each image is written to an
 * in-memory JPEG, reloaded as a System.Drawing image and then saved in the target format. A
 * failure on one image is logged as a warning and extraction goes on. Any other failure reports -1
 * and logs an error. Progress moves from 20 toward 90, shared evenly across pages and then across
 * each page's images, before the final 100.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using Aspose.Pdf;
using Image = System.Drawing.Image;

namespace SolmeRen.Core.Tools
{
    internal class ExtractImagesConvert : SolmeRen
    {
        public override void Convert(Entity.ConvertOption o)
        {
            // This is reported before the try, so 20 is sent even when opening the file fails.
            OnProcessUpdatedEvent(20);
            Document document = null;
            try
            {
                var inputFile = o.InputFile;
                document = new Document(inputFile, string.IsNullOrEmpty(o.FilePwd) ? "" : o.FilePwd);
                var destPath = o.OutPath;
                if (!Directory.Exists(destPath))
                    Directory.CreateDirectory(destPath);
                var pages = document.Pages.Count;
                var selectedPageNumbers = GetSelectedPageNumbers(o.PageRange, pages);
                double progress = 20;
                // Each page gets an equal share of the 70 points between 20 and 90. For example, 7
                // selected pages give a step of 10, and the last 10 points are left for the final
                // report of 100.
                var step = (100 - progress - 10)/(selectedPageNumbers.Count*1.0);
                foreach (var num in selectedPageNumbers)
                {
                    // Pages without images are skipped without adding their share, so progress can
                    // stay below 90 until the final 100.
                    if (document.Pages[num].Resources.Images == null ||
                        document.Pages[num].Resources.Images.Count <= 0)
                        continue;

                    var images = document.Pages[num].Resources.Images;
                    // A page's share is split across its images. For example, a step of 10 over 4
                    // images gives 2.5 per image.
                    var stepImage = step/(images.Count*1.0);
                    // The loop runs from 1 to Count inclusive, so the image collection is indexed
                    // from 1.
                    for (var J = 1; J <= images.Count; J++)
                    {
                        try
                        {
                            var image = images[J];
                            var imageStream = new MemoryStream();
                            image.Save(imageStream, ImageFormat.Jpeg);
                            imageStream.Position = 0;
                            var picture = Image.FromStream(imageStream);

                            // Files are named after the page number and the image position on that
                            // page, so page 3, image 2 becomes "3_2" plus the extension.
                            var s = Path.Combine(destPath, string.Format("{0}_{1}", num, J));
                            // Any value not listed, including null, falls to the JPEG default with
                            // a ".jpg" extension.
                            switch (o.ImageType)
                            {
                                case "png":
                                    picture.Save(s + ".png", ImageFormat.Png);
                                    break;
                                case "gif":
                                    picture.Save(s + ".gif", ImageFormat.Gif);
                                    break;
                                case "wmf":
                                    picture.Save(s + ".wmf", ImageFormat.Wmf);
                                    break;
                                case "emf":
                                    picture.Save(s + ".emf", ImageFormat.Emf);
                                    break;
                                case "bmp":
                                    picture.Save(s + ".bmp", ImageFormat.Bmp);
                                    break;
                                case "tif":
                                    picture.Save(s + ".tif", ImageFormat.Tiff);
                                    break;
                                default:
                                    picture.Save(s + ".jpg", ImageFormat.Jpeg);
                                    break;
                            }
                            picture.Dispose();
                            imageStream.Dispose();
                        }
                        catch (Exception e)
                        {
                            _bnLogger.Warn(e.ToString());
                        }
                        finally
                        {
                            // This sits in finally, so progress still advances when an image
                            // fails. The int cast truncates, so 27.5 is reported as 27.
                            progress += stepImage;
                            OnProcessUpdatedEvent((int) progress);
                        }
                    }
                }

                OnProcessUpdatedEvent(100);
            }
            catch (Exception ex)
            {
                OnProcessUpdatedEvent(-1);
                _bnLogger.Err(ex.ToString());
            }
            finally
            {
                if (document != null)
                {
                    document.Dispose();
                }
            }
        }
    }
}
