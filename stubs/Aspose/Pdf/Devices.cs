// Stand-in for Aspose.Pdf.Devices. A renderer is not rebuilt: this one draws the page's images and its words at
// their places on a white bitmap of the page's size, at the given resolution. See README.md.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        public Resolution(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }

    public class PngDevice
    {
        private readonly Resolution _resolution;

        public PngDevice(Resolution resolution)
        {
            _resolution = resolution;
        }

        // libgdiplus' text drawing is not thread-safe, and the program converts each file on its own task
        private static readonly object Drawing = new object();

        public void Process(Page page, string path)
        {
            lock (Drawing)
                Draw(page, path);
        }

        private void Draw(Page page, string path)
        {
            var scale = _resolution.Value / 72.0;
            var height = page.PageInfo.Height;
            using (var bitmap = new Bitmap((int)Math.Ceiling(page.PageInfo.Width * scale), (int)Math.Ceiling(height * scale)))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                var content = page.Content;
                if (content != null)
                {
                    foreach (var pdfImage in content.GetImages())
                    {
                        var box = pdfImage.BoundingBox;
                        try
                        {
                            using (var stream = new MemoryStream())
                            {
                                new XImage(pdfImage).Save(stream, ImageFormat.Png);
                                stream.Position = 0;
                                using (var image = System.Drawing.Image.FromStream(stream))
                                    graphics.DrawImage(image, (float)(box.Left * scale), (float)((height - box.Top) * scale), (float)(box.Width * scale), (float)(box.Height * scale));
                            }
                        }
                        catch (ArgumentException)
                        {
                            // an image System.Drawing can't read is left out
                        }
                    }
                    foreach (var word in content.GetWords())
                    {
                        var size = word.Letters[0].PointSize * scale;
                        using (var font = new Font(FontFamily.GenericSansSerif, (float)Math.Max(size, 1), GraphicsUnit.Pixel))
                            graphics.DrawString(word.Text, font, Brushes.Black, (float)(word.BoundingBox.Left * scale), (float)((height - word.BoundingBox.Top) * scale));
                    }
                }
                bitmap.Save(path, ImageFormat.Png);
            }
        }
    }
}
