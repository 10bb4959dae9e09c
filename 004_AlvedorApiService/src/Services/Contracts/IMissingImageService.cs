/*
 * Returns a MemoryStream holding a broken-image picture for a file name in a given ImageFormat.
 */
using System.Drawing.Imaging;

namespace Alvedor.Api.Service.Services.Contracts
{
	public interface IMissingImageService
	{
		MemoryStream GetMemoryStreamBrokenImage(string filename, ImageFormat imageFormat);
	}
}
