// Stand-in for Aspose.Pdf: a document is its list of pages, read and written through PdfPig. Written from the
// program's callers; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf
{
    public enum SaveFormat
    {
        Pdf,
        Html,
        Pptx
    }

    public class Document : IDisposable
    {
        private OptimizationOptions _optimization;

        public Document()
        {
            Pages = new PageCollection();
        }

        public Document(string path) : this(path, null)
        {
        }

        public Document(string path, string password) : this(File.ReadAllBytes(path), password)
        {
        }

        public Document(Stream stream) : this(Streams.ReadAll(stream), null)
        {
        }

        private Document(byte[] content, string password) : this()
        {
            var source = PdfDocument.Open(content, new ParsingOptions { Password = password ?? string.Empty });
            for (var number = 1; number <= source.NumberOfPages; number++)
                Pages.Add(new Page(source, number));
        }

        public PageCollection Pages { get; private set; }

        /// <summary>The size of the first page (A4 for an empty document).</summary>
        public PageInfo PageInfo
        {
            get { return Pages.Count > 0 ? Pages[1].PageInfo : new PageInfo(); }
        }

        /// <summary>Pages are written unencrypted, so a decrypted copy needs nothing more.</summary>
        public void Decrypt()
        {
        }

        /// <summary>The next Save writes the streams Flate-compressed, merges duplicate objects when asked, and with
        /// CompressImages writes each page image again as a JPEG of ImageQuality where that is smaller.</summary>
        public void OptimizeResources(OptimizationOptions options)
        {
            // Only LinkDuplcateStreams, CompressImages and ImageQuality take effect, and only for
            // the next Save; the other flags are ignored here, while Aspose.Pdf applies the
            // options to the document itself.
            _optimization = options;
        }

        public void Save(string path)
        {
            File.WriteAllBytes(path, ToPdf());
        }

        public void Save(string path, SaveFormat format)
        {
            switch (format)
            {
                case SaveFormat.Html:
                    TextExport.SaveHtml(this, path);
                    break;
                case SaveFormat.Pptx:
                    TextExport.SavePptx(this, path);
                    break;
                default:
                    Save(path);
                    break;
            }
        }

        public void Save(Stream stream, DocSaveOptions options)
        {
            // The options are ignored in this stub; Aspose.Pdf uses them to choose the Word format
            // and layout mode.
            TextExport.SaveDocx(this, stream);
        }

        public void Save(Stream stream, ExcelSaveOptions options)
        {
            // The options are ignored in this stub, unlike Aspose.Pdf.
            TextExport.SaveXlsx(this, stream);
        }

        /// <summary>
        /// Empty in this stub; Aspose.Pdf frees cached document data here.
        /// </summary>
        public void FreeMemory()
        {
        }

        public void Dispose()
        {
        }

        internal byte[] ToPdf()
        {
            var optimize = _optimization != null;
            var jpegs = new Dictionary<string, byte[]>();
            if (optimize && _optimization.CompressImages)
                foreach (var image in Pages.Select(x => x.Content).Where(x => x != null).SelectMany(x => x.GetImages()).Where(x => !x.IsImageMask))
                {
                    var key = Convert.ToBase64String(image.RawBytes.ToArray());
                    if (!jpegs.ContainsKey(key))
                        jpegs[key] = new XImage(image).ToJpeg(_optimization.ImageQuality);
                }
            using (var stream = new MemoryStream())
            {
                var writer = optimize && _optimization.LinkDuplcateStreams ? PdfWriterType.ObjectInMemoryDedup : PdfWriterType.Default;
                using (var builder = new PdfDocumentBuilder(stream, false, writer, 1.7, new StreamTokenWriter(optimize, jpegs)))
                {
                    foreach (var page in Pages)
                        page.WriteTo(builder);
                    builder.Build();
                }
                _optimization = null;
                return stream.ToArray();
            }
        }

        public class OptimizationOptions
        {
            public bool LinkDuplcateStreams { get; set; }
            public bool RemoveUnusedObjects { get; set; }
            public bool RemoveUnusedStreams { get; set; }
            public bool AllowReusePageContent { get; set; }
            public bool UnembedFonts { get; set; }
            public bool CompressImages { get; set; }
            public int ImageQuality { get; set; }
        }
    }

    /// <summary>The pages of a document, numbered from 1. A page added from another document stays that document's page.</summary>
    public class PageCollection : IEnumerable<Page>
    {
        private readonly List<Page> _pages = new List<Page>();

        public int Count
        {
            get { return _pages.Count; }
        }

        public Page this[int number]
        {
            get { return _pages[number - 1]; }
        }

        public Page Add()
        {
            var page = new Page();
            _pages.Add(page);
            return page;
        }

        public void Add(Page page)
        {
            _pages.Add(page);
        }

        public void Delete()
        {
            _pages.Clear();
        }

        public void Delete(int[] numbers)
        {
            foreach (var number in numbers.Distinct().OrderByDescending(x => x))
                _pages.RemoveAt(number - 1);
        }

        public IEnumerator<Page> GetEnumerator()
        {
            return _pages.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
