/*
 * Declares thumbnail loading for a file revision in normal or high quality, plus the file
 * extensions that support thumbnails.
 */
using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
	public interface IThumbnailService
	{
		Task<DtoImage> LoadDateiThumbnailAsync(int revisionId,bool highQuality);
        IEnumerable<string> ThumbnailSupportedFileExtensions { get; }
    }
}
