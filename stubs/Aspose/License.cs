// Stand-in for the Aspose licence classes. No key exists and none is made: every SetLicense refuses. See README.md.
using System;
using System.IO;

namespace Aspose
{
    /// <summary>The one licence check of every Aspose part: it refuses.</summary>
    public abstract class RefusingLicense
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("The licence is not valid.");
        }
    }
}

namespace Aspose.Pdf
{
    public class License : RefusingLicense
    {
    }
}

namespace Aspose.Words
{
    public class License : RefusingLicense
    {
    }
}

namespace Aspose.Cells
{
    public class License : RefusingLicense
    {
    }
}

namespace Aspose.Slides
{
    public class License : RefusingLicense
    {
    }
}

namespace Aspose.CAD
{
    public class License : RefusingLicense
    {
    }
}
