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
                var init = (double) 20;
                var step = (100 - init - 10)/(selectedPageNumbers.Count*1.0);
                foreach (var num in selectedPageNumbers)
                {
                    if (document.Pages[num].Resources.Images == null ||
                        document.Pages[num].Resources.Images.Count <= 0)
                        continue;

                    var images = document.Pages[num].Resources.Images;
                    var stepImage = step/(images.Count*1.0);
                    for (var J = 1; J <= images.Count; J++)
                    {
                        try
                        {
                            var imageStream = images[J];
                            var nImgFile = new MemoryStream();
                            imageStream.Save(nImgFile, ImageFormat.Jpeg);
                            nImgFile.Position = 0;
                            var pbi = Image.FromStream(nImgFile);

                            var s = Path.Combine(destPath, string.Format("{0}_{1}", num, J));
                            switch (o.ImageType)
                            {
                                case "png":
                                    pbi.Save(s + ".png", ImageFormat.Png);
                                    break;
                                case "gif":
                                    pbi.Save(s + ".gif", ImageFormat.Gif);
                                    break;
                                case "wmf":
                                    pbi.Save(s + ".wmf", ImageFormat.Wmf);
                                    break;
                                case "emf":
                                    pbi.Save(s + ".emf", ImageFormat.Emf);
                                    break;
                                case "bmp":
                                    pbi.Save(s + ".bmp", ImageFormat.Bmp);
                                    break;
                                case "tif":
                                    pbi.Save(s + ".tif", ImageFormat.Tiff);
                                    break;
                                default:
                                    pbi.Save(s + ".jpg", ImageFormat.Jpeg);
                                    break;
                            }
                            pbi.Dispose();
                            nImgFile.Dispose();
                        }
                        catch (Exception e)
                        {
                            _bnLogger.Warn(e.ToString());
                        }
                        finally
                        {
                            init += stepImage;
                            OnProcessUpdatedEvent((int) init);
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
