/*
 * AxHostConverter derives from AxHost only to reach its protected static conversions between .NET
 * images and OLE IPictureDisp pictures; the private constructor means it is never instantiated.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    class AxHostConverter : AxHost
    {
        private AxHostConverter()
            : base(string.Empty)
        {
        }

        public static stdole.IPictureDisp ImageToPictureDisp(Image image)
        {
            return (stdole.IPictureDisp)AxHost.GetIPictureDispFromPicture(image);
        }

        public static Image PictureDispToImage(stdole.IPictureDisp pictureDisp)
        {
            return AxHost.GetPictureFromIPicture(pictureDisp);
        }
    }
}
