/*
 * Internal contract to fetch an archive file revision by id, read its bytes as the full file or as
 * a thumbnail, and check it synchronously.
 */
using Alvedor.Api.Model.Entities.Archivdaten;

namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    internal interface IRevisionService
    {
        Task<ArchivFilesRevision> GetArchivFilesRevisionAsync(int revisionId);
        Task<byte[]> GetByteArrayForArchivFilesRevisionAsync(ArchivFilesRevision file, bool thumbnail);
        bool CheckArchiv(ArchivFilesRevision file);
    }
}
