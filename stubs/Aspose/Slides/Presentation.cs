// Stand-in for Aspose.Slides: a presentation is its slides (the text of each slide's shapes) and a slide size. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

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

    public class Presentation : IDisposable
    {
        public Presentation()
        {
            throw new NotSupportedException();
        }

        public Presentation(string path)
        {
            throw new NotSupportedException();
        }

        public Presentation(Stream stream)
        {
            throw new NotSupportedException();
        }

        public SlideCollection Slides { get; private set; }

        public IEnumerable<IMasterSlide> Masters { get; private set; }

        public IList<ILayoutSlide> LayoutSlides { get; private set; }

        public SlideSize SlideSize { get; private set; }

        public void Save(string path, Export.SaveFormat format)
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
        }
    }

    public class SlideSize
    {
        public void SetSize(float width, float height, SlideSizeScaleType scaleType)
        {
            throw new NotSupportedException();
        }
    }

    public class SlideCollection : IEnumerable<ISlide>
    {
        public int Count
        {
            get { throw new NotSupportedException(); }
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public ISlide AddClone(ISlide slide)
        {
            throw new NotSupportedException();
        }

        public ISlide InsertEmptySlide(int index, ILayoutSlide layout)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<ISlide> GetEnumerator()
        {
            throw new NotSupportedException();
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
        Pptx
    }
}
