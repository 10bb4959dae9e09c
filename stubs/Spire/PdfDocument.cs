// Stand-in for Spire.Pdf.PdfDocument (not served): loads the bytes, cannot render pages.
using System;
using System.IO;

namespace Spire.Pdf
{
    public enum PdfCompressionLevel
    {
        None
    }

    public class PdfDocument : IDisposable
    {
        private byte[] _inhalt = [];

        public PdfCompressionLevel CompressionLevel { get; set; }

        /// <summary>
        /// Copies the bytes unparsed; Spire.Pdf parses the PDF here.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            using var kopie = new MemoryStream();
            stream.CopyTo(kopie);
            _inhalt = kopie.ToArray();
        }

        public Stream SaveAsImage(int pageIndex, Graphics.PdfImageType type)
            => throw SpireNotAvailable.Rendering($"PDF page {pageIndex} ({_inhalt.Length} bytes) as {type}");

        public void Dispose() => _inhalt = [];
    }
}

namespace Spire.Pdf.Graphics
{
    public enum PdfImageType
    {
        Bitmap
    }
}
