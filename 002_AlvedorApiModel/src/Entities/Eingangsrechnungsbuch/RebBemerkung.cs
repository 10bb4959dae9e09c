/*
 * Plain data record with no logic: an int key, a nullable int link and five nullable string
 * fields.
 */
namespace Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;

public class RebBemerkung
{
    public int BemerkungId { get; set; }
    public int? EingangsrechnungsbuchId { get; set; }
    public string? Feld1 { get; set; }
    public string? Feld2 { get; set; }
    public string? Feld3 { get; set; }
    public string? Feld4 { get; set; }
    public string? Feld5 { get; set; }
}
