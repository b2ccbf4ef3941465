// Stand-in for Aspose.CAD. A CAD system is not rebuilt and no served package reads DWG: this plain stand-in
// opens the file and saves a one-page PDF of the rasterization's page size, with nothing drawn. See README.md.
using System;
using System.IO;

namespace Aspose.CAD
{
    public class Color
    {
        public static readonly Color White = new Color();
    }

    public class Image : IDisposable
    {
        private Image()
        {
        }

        /// <summary>Opens the drawing (a missing file throws).</summary>
        public static Image Load(string path)
        {
            File.ReadAllBytes(path);
            return new Image();
        }

        public void Save(string path, ImageOptions.PdfOptions options)
        {
            var size = options.VectorRasterizationOptions;
            var page = new TextPage { Width = size.PageWidth, Height = size.PageHeight };
            File.WriteAllBytes(path, TextPdf.Build(new[] { page }));
        }

        public void Dispose()
        {
        }
    }
}

namespace Aspose.CAD.ImageOptions
{
    public class CadRasterizationOptions
    {
        public float PageWidth { get; set; }
        public float PageHeight { get; set; }
        public Color BackgroundColor { get; set; }
    }

    public class PdfOptions
    {
        public CadRasterizationOptions VectorRasterizationOptions { get; set; }
    }
}
