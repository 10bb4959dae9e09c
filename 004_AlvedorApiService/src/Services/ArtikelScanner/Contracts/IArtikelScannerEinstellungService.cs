/*
 * Declares scanner settings: loading and saving the current stock location id, and storing or
 * reading back a GUID with its date.
 */
using Alvedor.Api.Service.Dto;

namespace Alvedor.Api.Service.Services.ArtikelScanner.Contracts
{
    public interface IArtikelScannerEinstellungService
    {
        Task<DtoValue<int?>> LoadAktuellesLagerAsync();
        Task SaveAktuellesLagerAsync(DtoValue<int> lagerId);

        Task InsertGuidAsync(Guid guid);
        Task<(Guid Guid, DateTime GuidDatum)?> LoadGuidAsync();

    }
}
