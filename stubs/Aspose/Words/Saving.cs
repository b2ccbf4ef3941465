// Stand-in for Aspose.Words.Saving: the PDF settings the program sets, kept as set. See README.md.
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
