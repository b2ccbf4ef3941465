// Part of the Aspose.Pdf stand-in (see README.md): PdfPig's token writer, giving each stream the /Length of the bytes
// written (a page copied from an encrypted document keeps the length of its encrypted data).
using System.IO;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf
{
    internal class StreamTokenWriter : TokenWriter
    {
        protected override void WriteStream(StreamToken streamToken, Stream outputStream)
        {
            var data = streamToken.Data.ToArray();
            base.WriteStream(new StreamToken(streamToken.StreamDictionary.With(NameToken.Length, new NumericToken(data.Length)), data), outputStream);
        }
    }
}
