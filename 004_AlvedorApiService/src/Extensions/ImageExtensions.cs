using System.Drawing;

namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Verkleinern von Bildern für Vorschaubilder.
/// </summary>
internal static class ImageExtensions
{
    /// <summary>Verkleinert das Bild mit gleichem Seitenverhältnis, bis es in <paramref name="maxSize"/> passt; kleinere Bilder bleiben, wie sie sind.</summary>
    public static Image ReduceImage(this Image image, Size maxSize)
    {
        // Example: 800×400 into 200×200 gives factor 0.25 and 200×100. Math.Max keeps each side at
        // least 1 pixel.
        var faktor = Math.Min(1d, Math.Min((double)maxSize.Width / image.Width, (double)maxSize.Height / image.Height));
        // When nothing shrinks, the same instance is returned, not a copy.
        return faktor >= 1d ? image : new Bitmap(image, new Size(Math.Max(1, (int)(image.Width * faktor)), Math.Max(1, (int)(image.Height * faktor))));
    }
}
