/*
 * Plain settings object carrying one input file, password, page range, output path, watermark and
 * image values, a mode and an action string.
 */
namespace SolmeRen.Core.Entity
{
    public class ConvertOption
    {
        public string InputFile { get; set; }
        public string OutPath { get; set; }
        public string FilePwd { get; set; }
        public string PageRange { get; set; }
        public string WaterType { get; set; }
        public string WaterText { get; set; }
        public int Mode { get; set; }
        public string ImageType { get; set; }
        public string action { get; set; }
    }
}
