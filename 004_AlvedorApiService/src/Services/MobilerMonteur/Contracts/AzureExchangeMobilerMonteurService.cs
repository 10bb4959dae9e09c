/*
 * Extends the IAzureExchangeService contract with Mobiler Monteur transfers: exporting an Anhang
 * by guid and id, and importing Anhaenge and Unterschriften, each import returning an int.
 */
using Alvedor.Api.Service.Dto.Azure;
using Alvedor.Api.Service.Dto.MobilerMonteur;

namespace Alvedor.Api.Service.Services.MobilerMonteur.Contracts
{
    public interface IAzureExchangeMobilerMonteurService : Alvedor.Api.Service.Services.AzureConnect.Contracts.IAzureExchangeService
    {
        Task<DtoExportInfo> ExportMobilerMonteurAnhangAsync(Guid guid, int anhangId);
        Task<int> ImportMobilerMonteurAnhangAsync(DtoImportInfoMobilerMonteurAnhang importInfo);
        Task<int> ImportMobilerMonteurUnterschriftAsync(DtoImportInfoMobilerMonteurUnterschrift importInfo);
    }
}
