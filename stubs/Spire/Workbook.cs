// Stand-in for Spire.Xls.Workbook (not served): loads the bytes, cannot render sheets.
using System.IO;

namespace Spire.Xls
{
    public class Workbook
    {
        private byte[] _inhalt = [];

        public void LoadFromStream(Stream stream)
        {
            using var kopie = new MemoryStream();
            stream.CopyTo(kopie);
            _inhalt = kopie.ToArray();
        }

        public Stream SaveAsImage(int sheetIndex, int dpiX, int dpiY)
            => throw SpireNotAvailable.Rendering($"Excel sheet {sheetIndex} ({_inhalt.Length} bytes) at {dpiX}x{dpiY} dpi");
    }
}
