// Stand-in for the Aspose licence classes. No key exists and none is made: every SetLicense refuses. See README.md.
using System;
using System.IO;

namespace Aspose
{
    internal static class Licensing
    {
        internal static void Refuse(Stream stream)
        {
            throw new InvalidOperationException("The licence is not valid.");
        }
    }
}

namespace Aspose.Pdf
{
    public class License
    {
        public void SetLicense(Stream stream) { Licensing.Refuse(stream); }
    }
}

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream) { Licensing.Refuse(stream); }
    }
}

namespace Aspose.Cells
{
    public class License
    {
        public void SetLicense(Stream stream) { Licensing.Refuse(stream); }
    }
}

namespace Aspose.Slides
{
    public class License
    {
        public void SetLicense(Stream stream) { Licensing.Refuse(stream); }
    }
}

namespace Aspose.CAD
{
    public class License
    {
        public void SetLicense(Stream stream) { Licensing.Refuse(stream); }
    }
}
