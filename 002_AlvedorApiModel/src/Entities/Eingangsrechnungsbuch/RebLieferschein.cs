namespace Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;



/// <summary>
/// Data-only record keyed by LieferscheinId. It holds a nullable BuchungId, a string number, a
/// date, a double quantity and a decimal price.
/// </summary>
public class RebLieferschein
{
    public int LieferscheinId { get; set; }
    public int? BuchungId { get; set; }
    public string? LSNr { get; set; }
    public DateTime? MinLSDatum { get; set; }
    public double? SumLieferMenge { get; set; }
    public decimal? LieferPreis { get; set; }
}
