// Stand-in for the OLE picture interface (stdole.IPictureDisp); the IID is OLE's, so a real picture from AxHost casts to it on Windows.
using System.Runtime.InteropServices;

namespace stdole
{
    [ComImport, Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB")]
    public interface IPictureDisp
    {
    }
}
