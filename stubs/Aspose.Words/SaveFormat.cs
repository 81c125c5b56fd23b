// Stand-in for the renderer's output formats: only PDF is written.
namespace Aspose.Words
{
    public enum SaveFormat
    {
        Pdf
    }
}
