// Part of the Aspose stand-in (see README.md): the stream constructors read what their callers just wrote.
using System.IO;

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
    }
}
