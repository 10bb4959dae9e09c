/*
 * A storage location with a required Lagername, an optional int Besitzer and its full path.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;
public partial class HptlLagerorte
{
    public int Id { get; set; }
    public string Lagername { get; set; } = null!;
    public int? Besitzer { get; set; }
    public string? PfadKomplett { get; set; }
}
