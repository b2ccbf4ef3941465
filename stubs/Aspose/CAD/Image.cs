// Stand-in for Aspose.CAD. A CAD system is not rebuilt; see README.md.
using System;

namespace Aspose.CAD
{
    public class Color
    {
        public static readonly Color White = new Color();
    }

    public class Image : IDisposable
    {
        public static Image Load(string path)
        {
            throw new NotSupportedException();
        }

        public void Save(string path, ImageOptions.PdfOptions options)
        {
            throw new NotSupportedException();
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
