namespace Alvedor.Api.Model.Entities.Geraete;

/// <summary>
/// Data-only record with an int key and two strings. It has no constructor, so the GumvStammdaten
/// collection is null until it is set.
/// </summary>
public class GumvGeraetegruppen
{
    public int GeraetegruppeId { get; set; }
    public string? Geraetegruppe { get; set; }
    public string? Rechte { get; set; }
    public ICollection<GumvStammdaten>? Geraete { get; set; }
}
