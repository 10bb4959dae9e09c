/*
 * A warehouse with its int LagerId, a name, and who created it and when.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;
public partial class Lager
{
    public int LagerId { get; set; }
    public string? Bezeichnung { get; set; }
    public DateTime? AnlageAm { get; set; }
    public string? AnlageDurch { get; set; }
}
