// Part of the Aspose.Pdf stand-in (see README.md): PdfPig's token writer, giving each stream the /Length of the bytes
// written (a page copied from an encrypted document keeps the length of its encrypted data), and, for
// OptimizeResources, writing images again as JPEGs and the streams with no filter Flate-compressed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf
{
    internal class StreamTokenWriter : TokenWriter
    {
        private readonly bool _compress;
        private readonly Dictionary<string, byte[]> _jpegs;

        /// <param name="compress">whether streams with no filter are written Flate-compressed</param>
        /// <param name="jpegs">images to write as these JPEGs where they are smaller, by their stream's bytes in Base64</param>
        public StreamTokenWriter(bool compress, Dictionary<string, byte[]> jpegs)
        {
            _compress = compress;
            _jpegs = jpegs;
        }

        protected override void WriteStream(StreamToken streamToken, Stream outputStream)
        {
            var dictionary = streamToken.StreamDictionary;
            var data = streamToken.Data.ToArray();
            byte[] jpeg;
            if (_jpegs.Count > 0 && _jpegs.TryGetValue(Convert.ToBase64String(data), out jpeg) && jpeg != null && jpeg.Length < data.Length)
            {
                dictionary = dictionary.Without(NameToken.DecodeParms).Without(NameToken.Decode).With(NameToken.Filter, NameToken.DctDecode)
                    .With(NameToken.ColorSpace, NameToken.Devicergb).With(NameToken.BitsPerComponent, new NumericToken(8));
                data = jpeg;
            }
            else if (_compress && !dictionary.ContainsKey(NameToken.Filter))
            {
                dictionary = dictionary.With(NameToken.Filter, NameToken.FlateDecode);
                data = Zlib(data);
            }
            base.WriteStream(new StreamToken(dictionary.With(NameToken.Length, new NumericToken(data.Length)), data), outputStream);
        }

        /// <summary>The data in the zlib format that FlateDecode reads: a header, the deflated data, its Adler-32.</summary>
        private static byte[] Zlib(byte[] data)
        {
            using (var stream = new MemoryStream())
            {
                stream.WriteByte(0x78);
                stream.WriteByte(0x9C);
                using (var deflate = new DeflateStream(stream, CompressionLevel.Optimal, true))
                    deflate.Write(data, 0, data.Length);
                uint a = 1, b = 0;
                foreach (var x in data)
                {
                    a = (a + x) % 65521;
                    b = (b + a) % 65521;
                }
                stream.Write(new[] { (byte)(b >> 8), (byte)b, (byte)(a >> 8), (byte)a }, 0, 4);
                return stream.ToArray();
            }
        }
    }
}
