/*
 * Holds one address-book entry keyed by a long Id, with a required Name and ItemType and optional
 * ParentId and LinkId int references.
 */
namespace Alvedor.Api.Model.Entities.Grunddaten;
public partial class EmailBuch
{
    public long Id { get; set; }
    public short ItemType { get; set; }
    public int? ParentId { get; set; }
    public string? Eigentuemer { get; set; }
    public int? LinkId { get; set; }
    public string Name { get; set; } = null!;
    public string? Kontakt { get; set; }
    public string? Bemerkung { get; set; }
    public int? Art { get; set; }
    public string? BenFeld { get; set; }
}
