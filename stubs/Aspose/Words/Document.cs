// Stand-in for Aspose.Words: a document is its sections, each with its paragraphs. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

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

    public class Node
    {
        internal Document Owner;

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
            throw new NotSupportedException();
        }

        public Document(string path)
        {
            throw new NotSupportedException();
        }

        public Document(Stream stream)
        {
            throw new NotSupportedException();
        }

        public int PageCount
        {
            get { throw new NotSupportedException(); }
        }

        public IEnumerable ChildNodes
        {
            get { return Sections.ToArray(); }
        }

        public void RemoveAllChildren()
        {
            Sections.Clear();
        }

        public void AppendDocument(Document source, ImportFormatMode mode)
        {
            throw new NotSupportedException();
        }

        public void Save(string path)
        {
            throw new NotSupportedException();
        }

        public void Save(string path, SaveFormat format)
        {
            throw new NotSupportedException();
        }

        public void Save(Stream stream, SaveFormat format)
        {
            throw new NotSupportedException();
        }

        public void Save(Stream stream, Saving.PdfSaveOptions options)
        {
            throw new NotSupportedException();
        }
    }
}

namespace Aspose.Words.Saving
{
    public enum PdfCompliance
    {
        Pdf15
    }

    public enum PdfFontEmbeddingMode
    {
        EmbedAll
    }

    public enum PdfImageCompression
    {
        Jpeg
    }

    public enum PdfTextCompression
    {
        None
    }

    public class PdfSaveOptions
    {
        public SaveFormat SaveFormat { get; set; }
        public PdfCompliance Compliance { get; set; }
        public bool CreateNoteHyperlinks { get; set; }
        public int JpegQuality { get; set; }
        public bool ExportDocumentStructure { get; set; }
        public PdfFontEmbeddingMode FontEmbeddingMode { get; set; }
        public PdfImageCompression ImageCompression { get; set; }
        public PdfTextCompression TextCompression { get; set; }
    }
}
