/*
 * Declares an internal contract for Bestellung display: columns, a BestellFortschritt-to-string
 * lookup, validation of Bestellnummern, filtered loading and an int count per ErgebnisArt.
 */
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

internal interface IVorgangAnzeigeBestellungService
{
    DtoColumnDefinitionsContainerBase BestellungColumnDefinitionsContainer { get; }

    /// <summary>
    /// The lookup is synchronous, unlike the loads, and maps BestellFortschritt values to strings.
    /// </summary>
    IDictionary<BestellFortschritt, string> GetBestellFortschrittStatus();

    /// <summary>
    /// Takes a sequence of Bestellnummern and returns a string sequence, the same shape as the
    /// Projekt validation.
    /// </summary>
    Task<IEnumerable<string>> ValidateAsync(IEnumerable<string> bestellNummern);

    Task<IEnumerable<DtoBestellung>> LoadBestellungenAsync(DtoVorgangFilterBestellung filter);

    Task<int> LoadAnzahlAsync(ErgebnisArt art, string vorgangNr);
}
