/*
 * Contract that builds a download file name from a full file name, an archive header id and a
 * revision id.
 */
namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    internal interface IArchivFilenameHelper
    {
        string BuildDownloadFilename(string fullFilename, int archivHeaderId, int revisionId);
    }
}
