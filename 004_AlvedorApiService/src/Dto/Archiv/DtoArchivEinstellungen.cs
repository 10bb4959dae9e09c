namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Benutzerbezogene Einstellungen des Archivs.
/// </summary>
public class DtoArchivEinstellungen
{
    /// <summary>
    /// Initialized, so settings without a stored filter still sort by
    /// ArchivSortierung.AnlagezeitpunkDesc.
    /// </summary>
    public DtoArchivFilter ArchivFilter { get; set; } = new();
}
