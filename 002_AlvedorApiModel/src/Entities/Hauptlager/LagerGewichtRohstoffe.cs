/*
 * The weight of one Rohstoff in one LagerNr, keyed by the string RohstGewichtId.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;

public partial class LagerGewichtRohstoffe
{
    public string RohstGewichtId { get; set; } = null!;
    public string LagerNr { get; set; } = null!;
    public string Rohstoff { get; set; } = null!;
    public float? Gewicht { get; set; }
}
