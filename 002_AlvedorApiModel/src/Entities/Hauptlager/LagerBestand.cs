/*
 * Minimum and maximum stock of one LagerNr in a Lager, keyed by the string BestandsId.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;

public partial class LagerBestand
{
    public string BestandsId { get; set; } = null!;
    public int? LagerId { get; set; }
    public string? LagerNr { get; set; }
    public float? MinBestand { get; set; }
    public float? MaxBestand { get; set; }
}
