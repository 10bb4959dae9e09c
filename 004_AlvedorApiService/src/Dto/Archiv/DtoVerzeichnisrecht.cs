using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>Das Recht eines Benutzers auf ein Archivverzeichnis.</summary>
public class DtoVerzeichnisrecht
{
    public int VerzeichnisId { get; set; }

    /// <summary>
    /// The user that Level applies to.
    /// </summary>
    public string Anmeldekurzel { get; set; }

    public RechtLevel Level { get; set; }
}
