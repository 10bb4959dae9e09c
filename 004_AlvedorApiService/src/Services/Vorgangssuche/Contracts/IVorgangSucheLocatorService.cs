/*
 * Public locator contract: it counts by DtoVorgangSucheAnzahl, searches by DtoVorgangSuche and
 * returns its setup synchronously.
 */
using Alvedor.Api.Service.Dto.Vorgangssuche;

namespace Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

public interface IVorgangSucheLocatorService
{
    Task<DtoVorgangSucheErgebnisKategorie> CountAsync(DtoVorgangSucheAnzahl suche);

    Task<IEnumerable<DtoVorgangSucheErgebnisBase>> SearchAsync(DtoVorgangSuche suche);

    DtoVorgangSucheSetup GetSetup();
}
