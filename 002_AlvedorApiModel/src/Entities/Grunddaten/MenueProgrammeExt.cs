namespace Alvedor.Api.Model.Entities.Grunddaten;

/// <summary>
/// Data-only record with an int key and nullable fields, except MDI, which is a plain bool that
/// defaults to false.
/// </summary>
public class MenueProgrammeExt
{
    public int Id { get; set; }

    public string? Bezeichnung { get; set; }
    public int? RibbonIndex { get; set; }
    public string? RibbonKeytip { get; set; }
    public short? Art { get; set; }
    public string? PfadLink { get; set; }
    public int? Darstellung { get; set; }
    public bool MDI { get; set; }
}
