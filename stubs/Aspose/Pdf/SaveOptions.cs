// Stand-in for the Aspose.Pdf save options: the settings the program sets, kept as set. See README.md.
namespace Aspose.Pdf
{
    public class DocSaveOptions
    {
        public enum DocFormat
        {
            Doc,
            DocX
        }

        public enum RecognitionMode
        {
            Textbox,
            Flow
        }

        public DocFormat Format { get; set; }
        public bool RecognizeBullets { get; set; }
        public bool AddReturnToLineEnd { get; set; }
        public bool TryMergeAdjacentSameBackgroundImages { get; set; }
        public RecognitionMode Mode { get; set; }
        public int ImageResolutionX { get; set; }
        public int ImageResolutionY { get; set; }
    }

    public class ExcelSaveOptions
    {
        public bool UniformWorksheets { get; set; }
        public bool MinimizeTheNumberOfWorksheets { get; set; }
    }
}
