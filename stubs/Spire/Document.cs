// Stand-in for Spire.Doc.Document (not served): loads the bytes, cannot render pages.
using System.Drawing.Imaging;
using System.IO;

namespace Spire.Doc
{
    public enum FileFormat
    {
        Auto
    }

    public class Document
    {
        private byte[] _inhalt = [];

        /// <summary>
        /// Copies the bytes unparsed, ignoring fileFormat; Spire.Doc parses here.
        /// </summary>
        public void LoadFromStream(Stream stream, FileFormat fileFormat)
        {
            using var kopie = new MemoryStream();
            stream.CopyTo(kopie);
            _inhalt = kopie.ToArray();
        }

        public Stream SaveToImages(int pageIndex, ImageFormat format)
            => throw SpireNotAvailable.Rendering($"Word page {pageIndex} ({_inhalt.Length} bytes) as {format}");
    }
}
