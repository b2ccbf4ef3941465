// Stand-in for Aspose.Slides: a presentation is its slides (the text of each slide's shapes) and a slide size,
// read as .pptx through DocumentFormat.OpenXml, written as .pptx (Pptx.cs), and to PDF a page of the slide size
// per slide with its text. Written from the program's callers; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;

namespace Aspose.Slides
{
    public enum SlideSizeScaleType
    {
        DoNotScale
    }

    public interface IShapeCollection
    {
        void Clear();
    }

    public interface ISlide
    {
    }

    public interface ILayoutSlide
    {
    }

    public interface IMasterSlide
    {
        IShapeCollection Shapes { get; }
    }

    internal class Slide : ISlide
    {
        internal readonly List<string> Texts = new List<string>();
    }

    internal class ShapeCollection : List<object>, IShapeCollection
    {
    }

    internal class MasterSlide : IMasterSlide
    {
        private readonly ShapeCollection _shapes = new ShapeCollection();

        public IShapeCollection Shapes
        {
            get { return _shapes; }
        }
    }

    internal class LayoutSlide : ILayoutSlide
    {
    }

    /// <summary>A new presentation has one empty slide, one master and one layout, 720 by 540 points.</summary>
    public class Presentation : IDisposable
    {
        public Presentation()
        {
            Slides = new SlideCollection();
            Slides.Items.Add(new Slide());
            Masters = new List<IMasterSlide> { new MasterSlide() };
            LayoutSlides = new List<ILayoutSlide> { new LayoutSlide() };
            SlideSize = new SlideSize { Width = 720, Height = 540 };
        }

        public Presentation(string path) : this(File.ReadAllBytes(path))
        {
        }

        public Presentation(Stream stream) : this(Streams.ReadAll(stream))
        {
        }

        private Presentation(byte[] content) : this()
        {
            Slides.Items.Clear();
            using (var pptx = PresentationDocument.Open(new MemoryStream(content), false))
            {
                var part = pptx.PresentationPart;
                var size = part.Presentation.SlideSize;
                SlideSize.SetSize(size.Cx / 12700f, size.Cy / 12700f, SlideSizeScaleType.DoNotScale);
                foreach (DocumentFormat.OpenXml.Presentation.SlideId id in part.Presentation.SlideIdList)
                {
                    var slide = new Slide();
                    slide.Texts.AddRange(((SlidePart)part.GetPartById(id.RelationshipId)).Slide.Descendants<A.Paragraph>().Select(x => x.InnerText));
                    Slides.Items.Add(slide);
                }
            }
        }

        public SlideCollection Slides { get; private set; }

        public IEnumerable<IMasterSlide> Masters { get; private set; }

        public IList<ILayoutSlide> LayoutSlides { get; private set; }

        public SlideSize SlideSize { get; private set; }

        public void Save(string path, Export.SaveFormat format)
        {
            using (var stream = new FileStream(path, FileMode.Create))
                Save(stream, format);
        }

        /// <summary>A .pptx, or PDF: a page of the slide size per slide, with its text.</summary>
        public void Save(Stream stream, Export.SaveFormat format)
        {
            // The PDF pages carry only each slide's paragraph texts as lines, while Aspose.Slides
            // renders the slide's shapes and pictures.
            var content = format == Export.SaveFormat.Pdf
                ? TextPdf.Build(Slides.Items.Select(x => new TextPage { Width = SlideSize.Width, Height = SlideSize.Height, Lines = x.Texts }))
                : Pptx.Write(Slides.Items.Select(x => x.Texts), SlideSize.Width, SlideSize.Height);
            stream.Write(content, 0, content.Length);
        }

        /// <summary>Nothing to free: the slides stay usable.</summary>
        public void Dispose()
        {
        }
    }

    public class SlideSize
    {
        internal float Width;
        internal float Height;

        public void SetSize(float width, float height, SlideSizeScaleType scaleType)
        {
            Width = width;
            Height = height;
        }
    }

    public class SlideCollection : IEnumerable<ISlide>
    {
        internal readonly List<Slide> Items = new List<Slide>();

        public int Count
        {
            get { return Items.Count; }
        }

        public void RemoveAt(int index)
        {
            Items.RemoveAt(index);
        }

        /// <summary>
        /// The clone copies only the texts, and the cast throws for any ISlide not made by this
        /// stub, while Aspose.Slides clones a slide from any presentation with its shapes.
        /// </summary>
        public ISlide AddClone(ISlide slide)
        {
            var clone = new Slide();
            clone.Texts.AddRange(((Slide)slide).Texts);
            Items.Add(clone);
            return clone;
        }

        /// <summary>
        /// The layout argument is ignored and the slide starts with no text, where Aspose.Slides
        /// builds the new slide from that layout.
        /// </summary>
        public ISlide InsertEmptySlide(int index, ILayoutSlide layout)
        {
            var slide = new Slide();
            Items.Insert(index, slide);
            return slide;
        }

        public IEnumerator<ISlide> GetEnumerator()
        {
            return Items.Cast<ISlide>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat
    {
        Pptx,
        Pdf
    }
}
