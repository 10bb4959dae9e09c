/*
 * Extends the Azure exchange contract, which adds a connection Uri getter, with archive transfers:
 * exporting one file revision under a GUID, and importing a new entry, an additional file for an
 * entry or a new revision.
 */
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Dto.Azure;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Services.AzureConnect.Contracts;

namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
	public interface IAzureExchangeArchivService : IAzureExchangeService
	{

        Task<DtoExportInfo> ExportDateiAsync(Guid guid, int revisionId);

        Task<DtoAddArchivEintragResult> ImportDateiAsync(DtoImportInfoArchiv importInfo);
        Task<DtoAddArchivEintragResult> ImportAddtionalDateiAsync(DtoImportInfoArchivAdditionalFile importInfo);
        Task<DtoDataSavedResult<int, DtoAddArchivEintragResult>> ImportRevisionDateiAsync(DtoImportInfoArchivRevision importInfo);

    }
}
