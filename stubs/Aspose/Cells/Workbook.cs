// Stand-in for Aspose.Cells: a workbook is its named sheets of cell texts. See README.md.
using System;
using System.IO;

namespace Aspose.Cells
{
    public enum SaveFormat
    {
        Auto
    }

    public class Workbook : IDisposable
    {
        public Workbook()
        {
            throw new NotSupportedException();
        }

        public Workbook(Stream stream)
        {
            throw new NotSupportedException();
        }

        public WorksheetCollection Worksheets { get; private set; }

        public void Save(Stream stream, SaveFormat format)
        {
            throw new NotSupportedException();
        }

        public void Save(string path)
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
        }
    }

    public class WorksheetCollection
    {
        public int Count
        {
            get { throw new NotSupportedException(); }
        }

        public Worksheet this[int index]
        {
            get { throw new NotSupportedException(); }
        }

        public Worksheet this[string name]
        {
            get { throw new NotSupportedException(); }
        }

        public int Add(string name)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }
    }

    public class Worksheet
    {
        public string Name { get; set; }

        public void Copy(Worksheet source)
        {
            throw new NotSupportedException();
        }
    }
}
