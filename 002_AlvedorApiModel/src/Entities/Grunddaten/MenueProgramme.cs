namespace Alvedor.Api.Model.Entities.Grunddaten;

/// <summary>
/// Data-only record with an int key, a nullable MenueGruppenId beside its MenueGruppe reference,
/// and display fields.
/// </summary>
public class MenueProgramme
{
    public int Id { get; set; }

    public int? MenueGruppenId { get; set; }
    public MenueGruppen? MenueGruppe { get; set; }

    public string? Bezeichnung { get; set; }
    public string? LokalisierterText { get; set; }
    public int? RibbonIndex { get; set; }
    public string? RibbonKeytip { get; set; }
    public int? ImageIndex { get; set; }
    public string? Menue { get; set; }
    public int? Darstellung { get; set; }
    public int? MenueProgrammeExtId { get; set; }
    /// <summary>
    /// MDI is a plain bool, so it defaults to false, unlike the nullable fields above.
    /// </summary>
    public bool MDI { get; set; }




}
