/*
 * Discount rows for a process, catalogue and discount group, with three discount rates, a validity
 * end date and a remark.
 */
namespace Alvedor.Api.Model.Entities.Preisspiegel;

public class PsRabatte
{
    public int Id { get; set; }

    public int Vorgangsart { get; set; }

    public string Vorgangsnummer { get; set; }

    public string Bezeichnung { get; set; }

    public string Katalog { get; set; }

    public string Rabattgruppe { get; set; }

    /// <summary>
    /// Rabatt1 to Rabatt3 are decimal?, so an unset rate reads null rather than 0.
    /// </summary>
    public decimal? Rabatt1 { get; set; }

    public decimal? Rabatt2 { get; set; }

    public decimal? Rabatt3 { get; set; }

    public DateTime? GueltigBis { get; set; }

    public string Bemerkung { get; set; }
}
