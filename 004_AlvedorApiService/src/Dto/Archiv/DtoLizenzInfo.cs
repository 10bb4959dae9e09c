namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Das aktive Archiv (Id, Pfad seiner Datenbank) und, wenn es revisionssicher ist, seine ALVEDOR-Lizenz.
/// </summary>
public class DtoLizenzInfo
{
    public int Id { get; set; }

    public string Pfad { get; set; }

    /// <summary>
    /// Null when the active archive is not revision-safe.
    /// </summary>
    public int? AlvedorLizenzId { get; set; }
}
