// Stand-in for Aspose.Pdf text: a page's words in reading order, grouped into lines, and within a line into
// cells where words stand far apart. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aspose.Pdf.Text
{
    public class TextAbsorber
    {
        public string Text { get; set; }
    }
}

namespace Aspose.Pdf
{
    internal static class PageText
    {
        /// <summary>The page's lines from the top, each its cells from the left, each cell its words joined by spaces.</summary>
        internal static List<List<string>> Lines(Page page)
        {
            var lines = new List<List<string>>();
            var content = page.Content;
            if (content == null)
                return lines;
            var rows = new List<List<UglyToad.PdfPig.Content.Word>>();
            foreach (var word in content.GetWords().Where(x => !string.IsNullOrWhiteSpace(x.Text)).OrderByDescending(Baseline))
            {
                var row = rows.LastOrDefault();
                if (row == null || Math.Abs(Baseline(row[0]) - Baseline(word)) > Size(word) / 2)
                    rows.Add(row = new List<UglyToad.PdfPig.Content.Word>());
                row.Add(word);
            }
            foreach (var row in rows)
            {
                var cells = new List<string>();
                UglyToad.PdfPig.Content.Word previous = null;
                foreach (var word in row.OrderBy(x => x.BoundingBox.Left))
                {
                    if (previous == null || word.BoundingBox.Left - previous.BoundingBox.Right > Size(word) * 2)
                        cells.Add(word.Text);
                    else
                        cells[cells.Count - 1] += " " + word.Text;
                    previous = word;
                }
                lines.Add(cells);
            }
            return lines;
        }

        private static double Baseline(UglyToad.PdfPig.Content.Word word)
        {
            return word.Letters[0].StartBaseLine.Y;
        }

        private static double Size(UglyToad.PdfPig.Content.Word word)
        {
            return Math.Max(word.Letters[0].PointSize, 1);
        }
    }
}
