// Part of the Aspose.Slides stand-in (see README.md): writes a plain .pptx, each part written here: one theme, one
// master, one blank layout, and a slide per entry with its texts in one text box.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;

namespace Aspose.Slides
{
    /// <summary>
    /// Write makes one pass over the slides to build the [Content_Types].xml overrides, the slide
    /// id list and the presentation's relationships, then zips every part as UTF-8 XML through Add.
    /// The ids rId1 and rId2 go to the master and the theme, so slide i gets relationship rId(i+2)
    /// and slide id 255+i: three slides get rId3 to rId5 and ids 256 to 258. Sizes go from points
    /// to EMUs at 12700 each, so an A4 page of 595 by 842 points gives 7556500 by 10693400. A slide
    /// with texts gets one 12-point text box, inset 36 points from each edge; a slide with no texts
    /// gets no shapes, and an empty list of slides leaves out the sldIdLst element.
    /// </summary>
    internal static class Pptx
    {
        private const string Namespaces = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"";
        private const string Relationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
        private const string ContentType = "application/vnd.openxmlformats-officedocument.";
        private const string EmptyTree = "<p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>";
        private const int Emu = 12700;

        /// <summary>The slides' texts on slides of that size, in points.</summary>
        public static byte[] Write(IEnumerable<List<string>> slides, float width, float height)
        {
            var texts = slides.ToList();
            long cx = (long)(width * Emu), cy = (long)(height * Emu);
            var types = new StringBuilder("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>");
            types.Append(Override("/ppt/presentation.xml", "presentationml.presentation.main+xml"));
            types.Append(Override("/ppt/slideMasters/slideMaster1.xml", "presentationml.slideMaster+xml"));
            types.Append(Override("/ppt/slideLayouts/slideLayout1.xml", "presentationml.slideLayout+xml"));
            types.Append(Override("/ppt/theme/theme1.xml", "theme+xml"));
            var slideIds = new StringBuilder();
            var presentationRels = new StringBuilder(Rel("rId1", "slideMaster", "slideMasters/slideMaster1.xml") + Rel("rId2", "theme", "theme/theme1.xml"));
            for (var i = 1; i <= texts.Count; i++)
            {
                types.Append(Override("/ppt/slides/slide" + i + ".xml", "presentationml.slide+xml"));
                slideIds.AppendFormat("<p:sldId id=\"{0}\" r:id=\"rId{1}\"/>", 255 + i, i + 2);
                presentationRels.Append(Rel("rId" + (i + 2), "slide", "slides/slide" + i + ".xml"));
            }
            types.Append("</Types>");

            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    Add(zip, "[Content_Types].xml", types.ToString());
                    Add(zip, "_rels/.rels", Rels(Rel("rId1", "officeDocument", "ppt/presentation.xml")));
                    Add(zip, "ppt/presentation.xml", "<p:presentation " + Namespaces + "><p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"rId1\"/></p:sldMasterIdLst>"
                        + (texts.Count > 0 ? "<p:sldIdLst>" + slideIds + "</p:sldIdLst>" : "")
                        + "<p:sldSz cx=\"" + cx + "\" cy=\"" + cy + "\"/><p:notesSz cx=\"" + cy + "\" cy=\"" + cx + "\"/></p:presentation>");
                    Add(zip, "ppt/_rels/presentation.xml.rels", Rels(presentationRels.ToString()));
                    Add(zip, "ppt/theme/theme1.xml", Theme());
                    Add(zip, "ppt/slideMasters/slideMaster1.xml", "<p:sldMaster " + Namespaces + "><p:cSld><p:spTree>" + EmptyTree + "</p:spTree></p:cSld>"
                        + "<p:clrMap bg1=\"lt1\" tx1=\"dk1\" bg2=\"lt2\" tx2=\"dk2\" accent1=\"accent1\" accent2=\"accent2\" accent3=\"accent3\" accent4=\"accent4\" accent5=\"accent5\" accent6=\"accent6\" hlink=\"hlink\" folHlink=\"folHlink\"/>"
                        + "<p:sldLayoutIdLst><p:sldLayoutId id=\"2147483649\" r:id=\"rId1\"/></p:sldLayoutIdLst></p:sldMaster>");
                    Add(zip, "ppt/slideMasters/_rels/slideMaster1.xml.rels", Rels(Rel("rId1", "slideLayout", "../slideLayouts/slideLayout1.xml") + Rel("rId2", "theme", "../theme/theme1.xml")));
                    Add(zip, "ppt/slideLayouts/slideLayout1.xml", "<p:sldLayout " + Namespaces + " type=\"blank\" preserve=\"1\"><p:cSld name=\"Blank\"><p:spTree>" + EmptyTree + "</p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sldLayout>");
                    Add(zip, "ppt/slideLayouts/_rels/slideLayout1.xml.rels", Rels(Rel("rId1", "slideMaster", "../slideMasters/slideMaster1.xml")));
                    for (var i = 1; i <= texts.Count; i++)
                    {
                        Add(zip, "ppt/slides/slide" + i + ".xml", Slide(texts[i - 1], cx, cy));
                        Add(zip, "ppt/slides/_rels/slide" + i + ".xml.rels", Rels(Rel("rId1", "slideLayout", "../slideLayouts/slideLayout1.xml")));
                    }
                }
                return stream.ToArray();
            }
        }

        private static string Slide(List<string> texts, long cx, long cy)
        {
            var shapes = new StringBuilder();
            if (texts.Count > 0)
            {
                shapes.AppendFormat("<p:sp><p:nvSpPr><p:cNvPr id=\"2\" name=\"Text 1\"/><p:cNvSpPr txBox=\"1\"/><p:nvPr/></p:nvSpPr><p:spPr><a:xfrm><a:off x=\"{0}\" y=\"{0}\"/><a:ext cx=\"{1}\" cy=\"{2}\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></p:spPr><p:txBody><a:bodyPr wrap=\"square\"/><a:lstStyle/>", 36 * Emu, cx - 72 * Emu, cy - 72 * Emu);
                foreach (var text in texts)
                    shapes.AppendFormat("<a:p><a:r><a:rPr lang=\"en-US\" sz=\"1200\"/><a:t>{0}</a:t></a:r></a:p>", SecurityElement.Escape(text));
                shapes.Append("</p:txBody></p:sp>");
            }
            return "<p:sld " + Namespaces + "><p:cSld><p:spTree>" + EmptyTree + shapes + "</p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sld>";
        }

        private static string Theme()
        {
            var colors = new[] { "dk1:000000", "lt1:FFFFFF", "dk2:44546A", "lt2:E7E6E6", "accent1:4472C4", "accent2:ED7D31", "accent3:A5A5A5", "accent4:FFC000", "accent5:5B9BD5", "accent6:70AD47", "hlink:0563C1", "folHlink:954F72" }
                .Select(x => x.Split(':')).Select(x => string.Format("<a:{0}><a:srgbClr val=\"{1}\"/></a:{0}>", x[0], x[1]));
            const string font = "<a:latin typeface=\"Arial\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/>";
            const string fill = "<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>";
            var three = new[] { 1, 2, 3 };
            return "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Plain\"><a:themeElements>"
                + "<a:clrScheme name=\"Plain\">" + string.Concat(colors) + "</a:clrScheme>"
                + "<a:fontScheme name=\"Plain\"><a:majorFont>" + font + "</a:majorFont><a:minorFont>" + font + "</a:minorFont></a:fontScheme>"
                + "<a:fmtScheme name=\"Plain\"><a:fillStyleLst>" + string.Concat(three.Select(x => fill)) + "</a:fillStyleLst>"
                + "<a:lnStyleLst>" + string.Concat(three.Select(x => "<a:ln w=\"" + x * 6350 + "\">" + fill + "</a:ln>")) + "</a:lnStyleLst>"
                + "<a:effectStyleLst>" + string.Concat(three.Select(x => "<a:effectStyle><a:effectLst/></a:effectStyle>")) + "</a:effectStyleLst>"
                + "<a:bgFillStyleLst>" + string.Concat(three.Select(x => fill)) + "</a:bgFillStyleLst></a:fmtScheme></a:themeElements></a:theme>";
        }

        private static string Override(string part, string type)
        {
            return "<Override PartName=\"" + part + "\" ContentType=\"" + ContentType + type + "\"/>";
        }

        private static string Rel(string id, string type, string target)
        {
            return "<Relationship Id=\"" + id + "\" Type=\"" + Relationship + type + "\" Target=\"" + target + "\"/>";
        }

        private static string Rels(string relationships)
        {
            return "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" + relationships + "</Relationships>";
        }

        private static void Add(ZipArchive zip, string name, string xml)
        {
            Streams.AddText(zip, name, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n" + xml);
        }
    }
}
