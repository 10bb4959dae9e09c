/*
 * Declares the public contract for Eingangsrechnung display: columns, a RechnungStatus-to-string
 * lookup, filtered DtoEingangsrechnung loading and a count per ErgebnisArt and vorgangNr.
 */
using Alvedor.Api.Model.Values.Eingangsrechnungsbuch;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

public interface IVorgangAnzeigeEingangsrechnungService
{
    DtoColumnDefinitionsContainerBase RechnugColumnDefinitionsContainer { get; }

    /// <summary>
    /// The lookup is synchronous, unlike the loads, and maps RechnungStatus values to strings.
    /// </summary>
    IDictionary<RechnungStatus, string> GetEingangsrechnungStatus();

    Task<IEnumerable<DtoEingangsrechnung>> LoadEingangsrechnungenAsync(DtoVorgangFilterEingangsrechnung filter);

    Task<int> LoadAnzahlAsync(ErgebnisArt art, string vorgangNr);
}
