/*
 * Declares the assembly-internal Wartung side of the Vorgangsanzeige, parallel to the Regie
 * contract. It loads addresses, counts and details keyed by vorgangNr, loads positions by filter
 * and exposes a column definition container property. It adds three more validators for Anlagen
 * number lists and two synchronous lookups that map Herkunft and HerkunftArt values to strings.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

internal interface IVorgangAnzeigeWartungService
{
    Task<IEnumerable<DtoAdresseDetailsRolle>> LoadAdressenAsync(string vorgangNr);

    Task<IEnumerable<string>> ValidateAsync(IEnumerable<string> wartungauftragNummern);

    /// <summary>
    /// The three Anlagen validators share one shape: a list of numbers goes in and a list of
    /// strings comes out.
    /// </summary>
    Task<IEnumerable<string>> ValidateAnlagenAsync(IEnumerable<string> anlagenNummern);

    Task<IEnumerable<string>> ValidateGruppenAnlagenAsync(IEnumerable<string> anlagenNummern);

    Task<IEnumerable<string>> ValidateRahmenAnlagenAsync(IEnumerable<string> anlagenNummern);

    Task<IEnumerable<DtoVorgangPosition>> LoadPositionenAsync(DtoVorgangFilter filter);

    DtoColumnDefinitionsContainerBase PositionColumnDefinitionsContainer { get; }

    Task<DtoVorgangAnzahlen> LoadAnzahlenAsync(string vorgangNr);

    IDictionary<Herkunft, string> GetHerkunftLookup();

    IDictionary<HerkunftArt, string> GetHerkunftArtLookup();

    Task<DtoDetailsBase> LoadDetailsAsync(string vorgangNr);
}
