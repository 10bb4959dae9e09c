/*
 * Declares the public Vorgangsanzeige contract. Its address, detail and count loads take an
 * ErgebnisArt together with the vorgangNr, while the Regie and Wartung contracts take only the
 * number. Each list load takes its own filter DTO type and yields a list of the matching DTO.
 */
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

public interface IVorgangAnzeigeService
{
    /// <summary>
    /// GetSetup is the only synchronous member of this contract.
    /// </summary>
    DtoVorgangAnzeigeSetup GetSetup();

    Task<IEnumerable<DtoAdresseDetailsRolle>> LoadAdressenAsync(ErgebnisArt art, string vorgangNr);

    /// <summary>
    /// Takes the general DtoVorgangFilter and no ErgebnisArt, so any selection has to come from the
    /// filter itself.
    /// </summary>
    Task<IEnumerable<DtoVorgangPosition>> LoadPositionenAsync(DtoVorgangFilter filter);

    Task<DtoDetailsBase> LoadDetailsAsync(ErgebnisArt art, string vorgangNr);

    Task<DtoVorgangAnzahlen> LoadAnzahlenAsync(ErgebnisArt art, string vorgangNr);

    Task<IEnumerable<DtoRechnung>> LoadRechnungenAsync(DtoVorgangFilterRechnung filter);

    Task<IEnumerable<DtoAngebot>> LoadAngeboteAsync(DtoVorgangFilterAngebot filter);

    Task<IEnumerable<DtoEingangsrechnung>> LoadEingangsrechnungenAsync(DtoVorgangFilterEingangsrechnung filter);

    Task<IEnumerable<DtoBestellung>> LoadBestellungenAsync(DtoVorgangFilterBestellung filter);

    Task<IEnumerable<DtoMontageauftrag>> LoadMontageauftraegeAsync(DtoVorgangFilterMontageauftrag filter);

    Task<IEnumerable<DtoRegieZuProjekt>> LoadRegieauftraegeAsync(DtoVorgangFilterRegieZuProjekt filter);

    Task<IEnumerable<DtoNachtrag>> LoadNachtraegeAsync(DtoVorgangFilterNachtrag filter);
}
