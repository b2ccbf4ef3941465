// Stand-in for Aspose.Pdf pages: a page of a loaded document keeps its source and copies as it was; a new page
// is drawn from its images. See README.md.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Filters;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf
{
    public class Page : IDisposable
    {
        private readonly PdfDocument _source;
        private readonly int _number;
        private Resources _resources;

        internal Page()
        {
            PageInfo = new PageInfo();
            Paragraphs = new Paragraphs();
        }

        internal Page(PdfDocument source, int number) : this()
        {
            _source = source;
            _number = number;
            var content = Content;
            PageInfo.Width = content.Width;
            PageInfo.Height = content.Height;
        }

        public PageInfo PageInfo { get; private set; }

        public Paragraphs Paragraphs { get; private set; }

        /// <summary>
        /// Stored but never read, so setting it crops nothing, unlike Aspose.Pdf, which shows only
        /// the part of the page inside this box.
        /// </summary>
        public Rectangle CropBox { get; set; }

        /// <summary>The page's images, read once.</summary>
        public Resources Resources
        {
            get { return _resources ?? (_resources = new Resources(_source == null ? new List<XImage>() : Content.GetImages().Select(x => new XImage(x)).ToList())); }
        }

        /// <summary>The page as PdfPig reads it; null for a new page.</summary>
        internal UglyToad.PdfPig.Content.Page Content
        {
            get { return _source == null ? null : _source.GetPage(_number); }
        }

        /// <summary>
        /// On a loaded page the new size changes nothing that is written, since WriteTo copies the
        /// source page as it was; Aspose.Pdf resizes the page.
        /// </summary>
        public void SetPageSize(double width, double height)
        {
            PageInfo.Width = width;
            PageInfo.Height = height;
        }

        public void Accept(Text.TextAbsorber absorber)
        {
            absorber.Text = string.Join(Environment.NewLine, PageText.Lines(this).Select(x => string.Join(" ", x)));
        }

        /// <summary>
        /// Empty in this stub; Aspose.Pdf frees the page's cached data here.
        /// </summary>
        public void FreeMemory()
        {
        }

        public void Dispose()
        {
        }

        internal void WriteTo(PdfDocumentBuilder builder)
        {
            if (_source != null)
            {
                builder.AddPage(_source, _number);
                return;
            }
            var page = builder.AddPage(PageInfo.Width, PageInfo.Height);
            var margin = PageInfo.Margin;
            var area = new PdfRectangle(margin.Left, margin.Bottom, PageInfo.Width - margin.Right, PageInfo.Height - margin.Top);
            // Only Image paragraphs are written, and any other paragraph is dropped in this stub,
            // while Aspose.Pdf also lays out text and other paragraph kinds.
            foreach (var image in Paragraphs.OfType<Image>())
            {
                var content = Streams.ReadAll(image.ImageStream);
                if (content.Length > 2 && content[0] == 0xFF && content[1] == 0xD8)
                    page.AddJpeg(content, area);
                else if (content.Length > 8 && content[0] == 0x89 && content[1] == 'P' && content[2] == 'N' && content[3] == 'G')
                    page.AddPng(content, area);
                else
                    page.AddPng(ToPng(content), area);
            }
        }

        private static byte[] ToPng(byte[] content)
        {
            using (var png = new MemoryStream())
            {
                Recode(content, png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        /// <summary>An image file's bytes written again in that format, through System.Drawing.</summary>
        internal static void Recode(byte[] content, Stream target, ImageFormat format)
        {
            using (var image = System.Drawing.Image.FromStream(new MemoryStream(content)))
                image.Save(target, format);
        }
    }

    /// <summary>A new page is A4 with margins of an inch.</summary>
    public class PageInfo
    {
        public PageInfo()
        {
            Width = 595;
            Height = 842;
            Margin = new MarginInfo { Left = 72, Right = 72, Top = 72, Bottom = 72 };
        }

        public double Width { get; set; }
        public double Height { get; set; }
        public MarginInfo Margin { get; set; }
    }

    public class MarginInfo
    {
        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    public class Rectangle
    {
        public Rectangle(double llx, double lly, double urx, double ury)
        {
            LLX = llx;
            LLY = lly;
            URX = urx;
            URY = ury;
        }

        public double LLX { get; private set; }
        public double LLY { get; private set; }
        public double URX { get; private set; }
        public double URY { get; private set; }
    }

    public class Paragraphs : List<object>
    {
    }

    /// <summary>An image paragraph: it fills its page inside the margins.</summary>
    public class Image
    {
        public Stream ImageStream { get; set; }
    }

    public class Resources
    {
        internal Resources(List<XImage> images)
        {
            Images = new XImageCollection(images);
        }

        public XImageCollection Images { get; private set; }
    }

    public class XImageCollection
    {
        private readonly List<XImage> _images;

        internal XImageCollection(List<XImage> images)
        {
            _images = images;
        }

        public int Count
        {
            get { return _images.Count; }
        }

        public XImage this[int number]
        {
            get { return _images[number - 1]; }
        }
    }

    public class XImage
    {
        private readonly UglyToad.PdfPig.Content.IPdfImage _image;

        internal XImage(UglyToad.PdfPig.Content.IPdfImage image)
        {
            _image = image;
        }

        /// <summary>Writes the image in that format (a JPEG is kept as its own bytes when PdfPig can't make a PNG of it).</summary>
        public void Save(Stream stream, ImageFormat format)
        {
            Page.Recode(Readable(), stream, format);
        }

        /// <summary>The image as a JPEG of that quality; null when System.Drawing can't read it.</summary>
        internal byte[] ToJpeg(int quality)
        {
            var parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
            try
            {
                using (var image = System.Drawing.Image.FromStream(new MemoryStream(Readable())))
                using (var jpeg = new MemoryStream())
                {
                    image.Save(jpeg, ImageCodecInfo.GetImageEncoders().First(x => x.FormatID == ImageFormat.Jpeg.Guid), parameters);
                    return jpeg.ToArray();
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>PdfPig's PNG of the image, else its stream's bytes with the filters before DCTDecode undone (a JPEG).</summary>
        private byte[] Readable()
        {
            byte[] png;
            if (_image.TryGetPng(out png))
                return png;
            var data = _image.RawMemory;
            var filters = DefaultFilterProvider.Instance.GetFilters(_image.ImageDictionary);
            for (var i = 0; i < filters.Count && filters[i].IsSupported; i++)
                data = filters[i].Decode(data, _image.ImageDictionary, DefaultFilterProvider.Instance, i);
            return data.ToArray();
        }
    }
}
