/*
 * Data-only record with no logic. Every field except the int key BuchungId is nullable, so a value
 * that was never set reads as null, not zero.
 */
namespace Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;

public class RebBuchung
{
    public int BuchungId { get; set; }
    public int? EingangsRechnungsId { get; set; }
    /// <summary>
    /// BuchungZeilenNr is a string, so ordering by it is textual: "10" sorts before "9".
    /// </summary>
    public string? BuchungZeilenNr { get; set; }
    public string? Konto { get; set; }
    public string? Bemerkung { get; set; }
    /// <summary>
    /// Betrag is a double, while the decimal fields below need an explicit cast before arithmetic
    /// with it.
    /// </summary>
    public double? Betrag { get; set; }
    public string? KstKtr { get; set; }
    public string? Bestellnummer { get; set; }
    public string? Projektnummer { get; set; }
    public short? Kostenart { get; set; }
    public int? StundenErfassungId { get; set; }
    public int? Vorgang { get; set; }
    public string? VorgangsNr { get; set; }
    public short? Steuerschluessel { get; set; }
    public DateTime? Datum { get; set; }
    public string? Benutzer { get; set; }
    public string? Belegnummer { get; set; }
    public string? Adresse { get; set; }
    public string? Geraet { get; set; }
    public decimal? MwStBetrag { get; set; }
    public decimal? Brutto { get; set; }
    public decimal? MwStSatz { get; set; }
}
