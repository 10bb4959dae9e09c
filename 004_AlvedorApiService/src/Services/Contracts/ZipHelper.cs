/*
 * Declares unzipping a stream with a password into memory and deriving target paths from a zip
 * name and a file name.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Services.Contracts;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IZipHelper
    {
        MemoryStream DecompressZipFile(Stream stream, string password);
        DtoTargetPaths GetTargetPathsFromZip(string zipName, string fileName);
    }
}
