/*
 * Links two activities as Parent and Child under a string key; both ids and both objects are
 * nullable.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowVerknuepfungen
{
    public string? VerknuepfungsKey { get; set; }
    public int? ParentId { get; set; }
    public WflowAktivitaeten? Parent { get; set; }
    public int? ChildId { get; set; }
    public WflowAktivitaeten? Child { get; set; }
}
