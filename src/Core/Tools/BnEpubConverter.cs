/*
 * Produces EPUB output: Word documents are saved as EPUB directly, while PDFs first go through the
 * inherited PDF-to-Word conversion into a temporary .docx. That .docx is then reloaded and saved
 * as EPUB.
 */
using System.IO;

namespace SolmeRen.Core.Tools
{
    sealed class BnEpubConverter : BnWordConverter
    {
        protected override void ConvertFromWord(Aspose.Words.Document wordFile, Entity.ConvertOption option)
        {
            wordFile.Save(option.OutPath, Aspose.Words.SaveFormat.Epub);
        }
        protected override void ConvertFromPdf(Aspose.Pdf.Document pdfFile, Entity.ConvertOption option)
        {
            string wordPath =Path.Combine( TempFolder, string.Format("{0}.docx", System.Guid.NewGuid()));            

            Entity.ConvertOption epubOption = new Entity.ConvertOption
            {
                 InputFile= wordPath
               
            };
            epubOption.OutPath = option.OutPath;
            // The base conversion writes to option.OutPath, so it is pointed at the temporary
            // .docx while epubOption keeps the real target.
            option.OutPath = wordPath;
            base.ConvertFromPdf(pdfFile, option);
            Aspose.Words.Document wordFile = new Aspose.Words.Document(wordPath);
            ConvertFromWord(wordFile, epubOption);
        }
    }
}
