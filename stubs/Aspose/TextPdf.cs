// Part of the Aspose stand-in (see README.md): text lines laid out on PDF pages with PdfPig's builder and a
// standard font; a character the font lacks becomes '?'.
using System.Collections.Generic;
using System.Linq;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Aspose
{
    internal class TextPage
    {
        public double Width = 595;
        public double Height = 842;
        public List<string> Lines = new List<string>();
    }

    internal static class TextPdf
    {
        private const double Margin = 72;
        private const double FontSize = 12;
        private const double LineHeight = 16;
        private const int LineLength = 75;

        /// <summary>The lines, wrapped at words, flowing over A4 pages (one page at least).</summary>
        public static List<TextPage> Flow(IEnumerable<string> lines)
        {
            var pages = new List<TextPage> { new TextPage() };
            var perPage = (int)((pages[0].Height - 2 * Margin) / LineHeight);
            foreach (var line in lines.SelectMany(Wrap))
            {
                if (pages.Last().Lines.Count == perPage)
                    pages.Add(new TextPage());
                pages.Last().Lines.Add(line);
            }
            return pages;
        }

        public static byte[] Build(IEnumerable<TextPage> pages)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (var page in pages)
            {
                var pageBuilder = builder.AddPage(page.Width, page.Height);
                var y = page.Height - Margin;
                foreach (var line in page.Lines)
                {
                    var text = new string(line.Select(c => c >= ' ' && c <= '~' || c >= '\u00A0' && c <= '\u00FF' ? c : '?').ToArray());
                    if (text.Trim().Length > 0)
                        pageBuilder.AddText(text, FontSize, new PdfPoint(Margin, y), font);
                    y -= LineHeight;
                }
            }
            return builder.Build();
        }

        private static IEnumerable<string> Wrap(string line)
        {
            var rest = line ?? string.Empty;
            while (rest.Length > LineLength)
            {
                var cut = rest.LastIndexOf(' ', LineLength);
                if (cut <= 0)
                    cut = LineLength;
                yield return rest.Substring(0, cut);
                rest = rest.Substring(cut).TrimStart();
            }
            yield return rest;
        }
    }
}
