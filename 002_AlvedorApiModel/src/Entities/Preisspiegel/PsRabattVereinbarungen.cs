/*
 * A discount agreement for a process, per catalogue and discount group. It holds Datanorm,
 * effective, minimum, maximum and agreed rates, an article count and value, and change info.
 */
namespace Alvedor.Api.Model.Entities.Preisspiegel;

public class PsRabattVereinbarungen
{
    public long Id { get; set; }

    /// <summary>
    /// Vorgangsart and Herkunft are non-nullable ints, so they default to 0 when unset.
    /// </summary>
    public int Vorgangsart { get; set; }

    public string Vorgang { get; set; }

    public bool? Aktiv { get; set; }

    public string Katalog { get; set; }

    public string Rabattgruppe { get; set; }

    public string Beschreibung { get; set; }

    public decimal? RabattDatanorm { get; set; }

    public decimal? RabattEffektiv { get; set; }

    public decimal? RabattMinimum { get; set; }

    public decimal? RabattMaximum { get; set; }

    public decimal? RabattVereinbart { get; set; }

    public string Bemerkung { get; set; }

    public int Herkunft { get; set; }

    public int? ArtikelAnzahl { get; set; }

    public decimal? ArtikelWert { get; set; }

    public string AenderungBenutzer { get; set; }

    public DateTime? AenderungDatum { get; set; }

    /// <summary>
    /// BruttoPreisBasis is a DateTime?, so it records a date rather than an amount.
    /// </summary>
    public DateTime? BruttoPreisBasis { get; set; }
}
