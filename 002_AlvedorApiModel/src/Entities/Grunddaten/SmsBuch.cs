namespace Alvedor.Api.Model.Entities.Grunddaten;

/// <summary>
/// Data-only record with an int key, nullable ParentId and LinkId, a short ItemType and several
/// string fields, with no logic.
/// </summary>
public class SmsBuch
{
    public int Id { get; set; }
    public short? ItemType { get; set; }
    public int? ParentId { get; set; }
    public string? Eigentuemer { get; set; }
    public int? LinkId { get; set; }
    public string? Name { get; set; }
    public string? Kontakt { get; set; }
    public string? Bemerkung { get; set; }
    public int? Art { get; set; }
    public string? Benfeld { get; set; }
}
