/*
 * Holds an Id, two strings and an Anlage reference; the null! initializers leave them null until
 * assigned.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungGeraeteEbenen : INameable
{
    public int Id { get; set; }
    public string AnlagenNummer { get; set; } = null!;
    public string Bezeichnung { get; set; } = null!;
    public WartungAnlage Anlage { get; set; } = null!;
}
