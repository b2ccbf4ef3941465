// Stand-in for Aspose.Pdf's conversions to other formats: each writes the document's text, page after page. See README.md.
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace Aspose.Pdf
{
    internal static class TextExport
    {
        /// <summary>An .html page of the text, linked to &lt;name&gt;_files/style.css, which is written last.</summary>
        internal static void SaveHtml(Document document, string path)
        {
            var name = Path.GetFileNameWithoutExtension(path) + "_files";
            var html = new StringBuilder("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n");
            html.AppendFormat("<link rel=\"stylesheet\" href=\"{0}/style.css\">\n</head>\n<body>\n", name);
            foreach (var page in document.Pages)
            {
                html.Append("<div class=\"page\">\n");
                foreach (var line in PageText.Lines(page))
                    html.AppendFormat("<p>{0}</p>\n", SecurityElement.Escape(string.Join(" ", line)));
                html.Append("</div>\n");
            }
            html.Append("</body>\n</html>\n");
            File.WriteAllText(path, html.ToString());
            var folder = Path.Combine(Path.GetDirectoryName(path), name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "style.css"), ".page { margin: 1em 0; border-bottom: 1px solid #ccc; }\n");
        }

        /// <summary>A .pptx with a slide per page, of the page's size, holding that page's text.</summary>
        internal static void SavePptx(Document document, string path)
        {
            var presentation = new Slides.Presentation();
            presentation.Slides.Items.Clear();
            foreach (var page in document.Pages)
            {
                var slide = new Slides.Slide();
                slide.Texts.AddRange(PageText.Lines(page).Select(x => string.Join(" ", x)));
                presentation.Slides.Items.Add(slide);
            }
            presentation.SlideSize.SetSize((float)document.PageInfo.Width, (float)document.PageInfo.Height, Slides.SlideSizeScaleType.DoNotScale);
            presentation.Save(path, Slides.Export.SaveFormat.Pptx);
        }

        /// <summary>A .docx with a paragraph per line.</summary>
        internal static void SaveDocx(Document document, Stream stream)
        {
            var lines = document.Pages.SelectMany(PageText.Lines).Select(x => string.Join(" ", x));
            new Words.Document(lines).Save(stream, Words.SaveFormat.Docx);
        }

        /// <summary>An .xlsx of one sheet with a row per line, words far apart in separate cells.</summary>
        internal static void SaveXlsx(Document document, Stream stream)
        {
            var workbook = new Cells.Workbook();
            workbook.Worksheets[0].Rows.AddRange(document.Pages.SelectMany(PageText.Lines));
            workbook.Save(stream, Cells.SaveFormat.Xlsx);
        }
    }
}
