/*
 * CountSpezialSucheAsync returns DtoSpezialSucheErgebnisKategorie entries and
 * SearchSpezialSucheAsync returns DtoSpezialSucheErgebnisBase entries for the same DtoSpezialsuche
 * input.
 */
using Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts
{
    public interface IWartungSpezialSucheLocatorService
    {
        Task<IEnumerable<DtoSpezialSucheErgebnisKategorie>> CountSpezialSucheAsync(DtoSpezialsuche suche);

        Task<IEnumerable<DtoSpezialSucheErgebnisBase>> SearchSpezialSucheAsync(DtoSpezialsuche suche);
    }
}
