/*
 * One printable line of a Vertrag: key, Titel, Nummer, Menge and Einheit, texts, ArtikelNr,
 * Einzelpreis, an optional VertragId, kind markers and the names of its intervals.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Wartungswesen.VertragDruck;

public class DtoVertragDruckInfoPosition
{
    public string PosKey { get; set; }
    public string Titel { get; set; }
    public string Nummer { get; set; }
    /// <summary>
    /// Menge and Einzelpreis are non-nullable decimals and default to 0 when unset.
    /// </summary>
    public decimal Menge { get; set; }
    public string Einheit { get; set; }
    public string Text { get; set; }
    public string Langtext { get; set; }
    public string ArtikelNr { get; set; }
    public decimal Einzelpreis { get; set; }
    public int? VertragId { get; set; }
    public string TextpositionDrucken { get; set; }
    public PosPositionKennzeichen? PositionKennzeichen { get; set; }
    /// <summary>
    /// The collection expression starts this as an empty list, so a position without intervals
    /// enumerates as empty rather than null.
    /// </summary>
    public List<string> IntervallBezeichnungen { get; set; } = [];
    public Positionsart? PositionsArt { get; set; }
}
