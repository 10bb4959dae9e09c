/*
 * Data-only record with an int key and nullable fields. Betrag, Zahlbetrag, Skonto and Nachlass
 * are stored separately, and nothing here keeps them consistent.
 */
namespace Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;

public class RebZahlung
{
    public int ZahlungId { get; set; }
    public int? EingangsRechnungId { get; set; }
    public int? ZahlungZeilenNr { get; set; }
    public decimal? Betrag { get; set; }
    public decimal? Zahlbetrag { get; set; }
    public decimal? Skonto { get; set; }
    public decimal? Nachlass { get; set; }
    /// <summary>
    /// Freigegeben and Bezahlt each have their own date and user fields, and setting a flag fills
    /// neither of them.
    /// </summary>
    public bool? Freigegeben { get; set; }
    public DateTime? FreigegebenAm { get; set; }
    public string? FreigegebenDurch { get; set; }
    public bool? Bezahlt { get; set; }
    public DateTime? BezahltAm { get; set; }
    public string? BezahltDurch { get; set; }
    public int? Zahlungart { get; set; }
    /// <summary>
    /// The ...Von and ...Auf groups each pair an int id with string fields. The class never links
    /// the id to those strings.
    /// </summary>
    public int? BankVonId { get; set; }
    public string? BLZVon { get; set; }
    public string? BankVon { get; set; }
    public string? KontoVon { get; set; }
    public int? BankAufId { get; set; }
    public string? BLZAuf { get; set; }
    public string? BankAuf { get; set; }
    public string? KontoAuf { get; set; }
}
