// Stand-in for Aspose.Pdf's conversions to other formats: each writes the document's text. See README.md.
using System;
using System.IO;

namespace Aspose.Pdf
{
    internal static class TextExport
    {
        internal static void SaveHtml(Document document, string path)
        {
            throw new NotSupportedException();
        }

        internal static void SavePptx(Document document, string path)
        {
            throw new NotSupportedException();
        }

        internal static void SaveDocx(Document document, Stream stream)
        {
            throw new NotSupportedException();
        }

        internal static void SaveXlsx(Document document, Stream stream)
        {
            throw new NotSupportedException();
        }
    }
}
