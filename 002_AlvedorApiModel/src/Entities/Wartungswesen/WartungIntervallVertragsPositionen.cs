/*
 * Holds one row linking an IntervallId and a VertragsId, with an optional Poskey, stamp fields and
 * a Vertrag reference that reads null until set.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungIntervallVertragsPositionen
{
    public int Id { get; set; }
    public int IntervallId { get; set; }
    public int VertragsId { get; set; }
    public string? Poskey { get; set; }
    public DateTime ErfasstDatum { get; set; }
    public string? ErfasstUser { get; set; }
    public DateTime? GeaendertDatum { get; set; }
    public string? GeaendertUser { get; set; }
    public WartungVertraege Vertrag { get; set; } = null!;
}
