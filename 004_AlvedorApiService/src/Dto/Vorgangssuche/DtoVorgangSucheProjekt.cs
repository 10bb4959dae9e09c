namespace Alvedor.Api.Service.Dto.Vorgangssuche;

/// <summary>
/// Detailsuche der Projekte (Vorgangssuche Projekt): jede gesetzte Angabe schränkt die Suche ein.
/// </summary>
public class DtoVorgangSucheProjekt : DtoVorgangSuche
{
    /// <summary>
    /// The text criteria are strings; null leaves a criterion unset.
    /// </summary>
    public string ProjektNr { get; set; }
    public string Bezeichnung { get; set; }
    public string ArchitektSuchbegriff { get; set; }
    public string BauherrSuchbegriff { get; set; }
    public string RechnungsadresseSuchbegriff { get; set; }
    public string Postleitzahl { get; set; }
    public string Baumassnahme { get; set; }
    public IEnumerable<int> Status { get; set; }
    /// <summary>
    /// Both dates are nullable, so an unset date adds no restriction.
    /// </summary>
    public DateTime? Beginn { get; set; }
    public DateTime? Stop { get; set; }
}
