// Stand-in for the renderer's licence class: no licence is ever accepted.
using System;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException($"The licence '{licenseName}' is not accepted by this renderer.");
        }
    }
}
