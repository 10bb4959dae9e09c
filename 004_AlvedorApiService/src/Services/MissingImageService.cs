/*
 * Produces a 64×64 light-grey placeholder image with ImageSharp, encoded in the requested
 * System.Drawing format and returned as a stream positioned at its start.
 */
using System.Drawing.Imaging;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;

namespace Alvedor.Api.Service.Services;

/// <summary>
/// Ersatzbild (hellgraue Fläche) für fehlende oder defekte Bilder im gewünschten Format.
/// </summary>
internal class MissingImageService : IMissingImageService
{
    private const int Size = 64;
    private readonly ILogger<MissingImageService> _logger;

    public MissingImageService(ILogger<MissingImageService> logger)
    {
        _logger = logger;
    }

    public MemoryStream GetMemoryStreamBrokenImage(string filename, ImageFormat imageFormat)
    {
        _logger.LogTrace("{Method} ({filename}, {imageFormat})", nameof(GetMemoryStreamBrokenImage), filename, imageFormat);

        // The image is disposed when the method ends, but the stream goes to the caller, who owns
        // it. The filename is only logged.
        using var image = new Image<Rgba32>(Size, Size, Color.LightGray);
        var stream = new MemoryStream();
        image.Save(stream, GetEncoder(imageFormat));
        stream.Position = 0;
        return stream;
    }

    private static IImageEncoder GetEncoder(ImageFormat imageFormat)
    {
        // Formats are matched by Guid. Anything other than Jpeg, Gif or Bmp, such as Tiff or Icon,
        // is encoded as PNG.
        if (imageFormat.Guid == ImageFormat.Jpeg.Guid) return new JpegEncoder();
        if (imageFormat.Guid == ImageFormat.Gif.Guid) return new GifEncoder();
        if (imageFormat.Guid == ImageFormat.Bmp.Guid) return new BmpEncoder();
        return new PngEncoder();
    }
}
