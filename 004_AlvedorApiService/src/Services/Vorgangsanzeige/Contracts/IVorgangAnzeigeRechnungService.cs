/*
 * Declares the public contract for Rechnung display: columns, three synchronous lookups for
 * RechnungArt, ZahlungStatus and MahnStatus, filtered DtoRechnung loading and a count per
 * ErgebnisArt.
 */
using Alvedor.Api.Model.Values.Journal;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

public interface IVorgangAnzeigeRechnungService
{
    DtoColumnDefinitionsContainerBase RechnugColumnDefinitionsContainer { get; }

    /// <summary>
    /// Each lookup maps enum values to strings and needs no await, unlike the loads.
    /// </summary>
    IDictionary<RechnungArt, string> GetRechnungArtLookup();

    IDictionary<ZahlungStatus, string> GetZahlungStatusLookup();

    IDictionary<MahnStatus, string> GetMahnungStatusLookup();

    Task<IEnumerable<DtoRechnung>> LoadRechnungenAsync(DtoVorgangFilterRechnung filter);

    Task<int> LoadAnzahlAsync(ErgebnisArt art, string vorgangNr);
}
