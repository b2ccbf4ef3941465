// Part of the Aspose stand-in (see README.md): the stream constructors read what their callers just wrote, and the
// packages it writes are zips of text.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Aspose
{
    internal static class Streams
    {
        /// <summary>The whole stream, from position 0.</summary>
        internal static byte[] ReadAll(Stream stream)
        {
            stream.Position = 0;
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        /// <summary>A text entry of a zip package, in UTF-8 without a byte order mark.</summary>
        internal static void AddText(ZipArchive zip, string name, string text, CompressionLevel level = CompressionLevel.Optimal)
        {
            using (var writer = new StreamWriter(zip.CreateEntry(name, level).Open(), new UTF8Encoding(false)))
                writer.Write(text);
        }
    }
}
