// Stand-in for Aspose.Words: a document is its sections, each with its paragraphs; read and written as .docx
// through DocumentFormat.OpenXml, as EPUB, and as PDF through PdfPig. Written from the program's callers; see README.md.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Doc,
        Docx,
        Epub,
        Pdf
    }

    public enum ImportFormatMode
    {
        KeepSourceFormatting
    }

    /// <summary>A section: its paragraphs' texts.</summary>
    public class Node
    {
        internal Document Owner;
        internal readonly List<string> Paragraphs = new List<string>();

        public void Remove()
        {
            Owner.Sections.Remove(this);
        }
    }

    public class Document
    {
        internal readonly List<Node> Sections = new List<Node>();

        public Document()
        {
            Sections.Add(new Node { Owner = this });
        }

        public Document(string path) : this(File.ReadAllBytes(path))
        {
        }

        public Document(Stream stream) : this(Streams.ReadAll(stream))
        {
        }

        internal Document(IEnumerable<string> paragraphs) : this()
        {
            Sections[0].Paragraphs.AddRange(paragraphs);
        }

        private Document(byte[] content) : this()
        {
            using (var package = WordprocessingDocument.Open(new MemoryStream(content), false))
            {
                var body = package.MainDocumentPart.Document.Body;
                // Every paragraph lands in the first section, table cells included, so the file's
                // section breaks are lost, while Aspose.Words keeps each section.
                Sections[0].Paragraphs.AddRange(body.Descendants<W.Paragraph>().Select(x => x.InnerText));
            }
        }

        /// <summary>The pages that the PDF layout gives.</summary>
        public int PageCount
        {
            get { return TextPdf.Flow(Paragraphs).Count; }
        }

        public IEnumerable ChildNodes
        {
            get { return Sections.ToArray(); }
        }

        private IEnumerable<string> Paragraphs
        {
            get { return Sections.SelectMany(x => x.Paragraphs); }
        }

        public void RemoveAllChildren()
        {
            Sections.Clear();
        }

        public void AppendDocument(Document source, ImportFormatMode mode)
        {
            foreach (var section in source.Sections)
            {
                var copy = new Node { Owner = this };
                copy.Paragraphs.AddRange(section.Paragraphs);
                Sections.Add(copy);
            }
        }

        public void Save(string path)
        {
            // Always .docx here, whatever the extension, while Aspose.Words picks the format from
            // the file extension.
            Save(path, SaveFormat.Docx);
        }

        public void Save(string path, SaveFormat format)
        {
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                Save(stream, format);
        }

        public void Save(Stream stream, SaveFormat format)
        {
            byte[] content;
            switch (format)
            {
                case SaveFormat.Epub:
                    content = ToEpub();
                    break;
                case SaveFormat.Pdf:
                    content = TextPdf.Build(TextPdf.Flow(Paragraphs));
                    break;
                // SaveFormat.Doc also falls here, so it writes .docx rather than the binary Word
                // format that Aspose.Words writes.
                default:
                    content = ToDocx();
                    break;
            }
            stream.Write(content, 0, content.Length);
        }

        public void Save(Stream stream, Saving.PdfSaveOptions options)
        {
            // The options are ignored here, unlike Aspose.Words, which applies them to the PDF.
            Save(stream, SaveFormat.Pdf);
        }

        private byte[] ToDocx()
        {
            using (var stream = new MemoryStream())
            {
                using (var package = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    var main = package.AddMainDocumentPart();
                    // One body of plain runs, so sections and formatting are not written, unlike
                    // Aspose.Words.
                    main.Document = new W.Document(new W.Body(Paragraphs.Select(x => new W.Paragraph(new W.Run(new W.Text(x) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })))));
                }
                return stream.ToArray();
            }
        }

        /// <summary>An EPUB 3: the mimetype first and stored, the container, the package document, and one XHTML page
        /// (also the navigation document) with the paragraphs.</summary>
        private byte[] ToEpub()
        {
            var page = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:epub=\"http://www.idpf.org/2007/ops\">\n<head><title>Document</title></head>\n<body>\n<nav epub:type=\"toc\"><ol><li><a href=\"page.xhtml\">Document</a></li></ol></nav>\n");
            foreach (var paragraph in Paragraphs)
                page.AppendFormat("<p>{0}</p>\n", SecurityElement.Escape(paragraph));
            page.Append("</body>\n</html>\n");
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    Streams.AddText(zip, "mimetype", "application/epub+zip", CompressionLevel.NoCompression);
                    Streams.AddText(zip, "META-INF/container.xml", "<?xml version=\"1.0\"?>\n<container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>\n");
                    Streams.AddText(zip, "OEBPS/content.opf", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"3.0\" unique-identifier=\"id\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:identifier id=\"id\">urn:uuid:" + System.Guid.NewGuid() + "</dc:identifier><dc:title>Document</dc:title><dc:language>en</dc:language><meta property=\"dcterms:modified\">" + System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + "</meta></metadata><manifest><item id=\"page\" href=\"page.xhtml\" media-type=\"application/xhtml+xml\" properties=\"nav\"/></manifest><spine><itemref idref=\"page\"/></spine></package>\n");
                    Streams.AddText(zip, "OEBPS/page.xhtml", page.ToString());
                }
                return stream.ToArray();
            }
        }
    }
}
