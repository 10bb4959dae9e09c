/*
 * Abstract base holding image bytes, ContentType and KeyAnlage; WartungAnlagenBild and
 * WartungGruppenanlagenBild derive from it.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public abstract class AnlagenBild
{
    public int Id { get; set; }
    public string? Bezeichnung { get; set; }
    public byte[] Bild { get; set; }
    public string ContentType { get; set; }
    public string KeyAnlage { get; set; }
}
