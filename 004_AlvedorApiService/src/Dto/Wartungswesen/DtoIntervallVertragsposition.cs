/*
 * Holds one contract position attached to an interval, referenced by VertragsId and VertragNummer,
 * with its texts, quantity and audit fields.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen;
public class DtoIntervallVertragsposition
{
    public int? Id { get; set; }

    public int IntervallId { get; set; }

    public int VertragsId { get; set; }

    public string VertragNummer { get; set; }

    public string Poskey { get; set; }

    public DateTime? ErfasstDatum { get; set; }

    public string ErfasstUser { get; set; }

    public DateTime? GeaendertDatum { get; set; }

    public string GeaendertUser { get; set; }

    public string Schluessel { get; set; }

    public string Kurztext1 { get; set; }

    public string Kurztext2 { get; set; }

    /// <summary>
    /// Menge is a non-nullable decimal that defaults to 0, while Kostenart below is nullable.
    /// </summary>
    public decimal Menge { get; set; }

    public string Mengeneinheit { get; set; }

    public decimal? Kostenart { get; set; }
}
