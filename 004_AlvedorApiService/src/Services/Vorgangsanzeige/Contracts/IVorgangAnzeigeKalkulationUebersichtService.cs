/*
 * Declares an internal contract returning a DtoKalkulationUebersicht for a vorgangNr, once for a
 * Projekt and once for a Regie.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

internal interface IVorgangAnzeigeKalkulationUebersichtService
{
    Task<DtoKalkulationUebersicht> LoadProjektUebersichtAsync(string vorgangNr);

    Task<DtoKalkulationUebersicht> LoadRegieUebersichtAsync(string vorgangNr);
}
