using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>Die Rechte der Benutzergruppen (Gruppen-Id → Recht) auf ein Archivverzeichnis.</summary>
public class DtoVerzeichnisRechtGruppen
{
    public int VerzeichnisId { get; set; }

    /// <summary>
    /// Holds one RechtLevel per group Id. Dictionary keys keep each group unique.
    /// </summary>
    public Dictionary<int, RechtLevel> GruppenRechte { get; set; } = new();
}
