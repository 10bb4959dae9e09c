/*
 * Public search contract for one kind of search. It has the same CountAsync and SearchAsync
 * signatures as the locator, plus the LookupType values and filter type names it exposes.
 */
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

public interface IVorgangSucheService
{
    IEnumerable<LookupType> Type { get; }

    IEnumerable<string> FilterType { get; }

    Task<DtoVorgangSucheErgebnisKategorie> CountAsync(DtoVorgangSucheAnzahl suche);

    Task<IEnumerable<DtoVorgangSucheErgebnisBase>> SearchAsync(DtoVorgangSuche suche);
}
