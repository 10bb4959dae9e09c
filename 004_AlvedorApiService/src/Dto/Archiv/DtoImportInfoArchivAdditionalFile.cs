using Alvedor.Api.Service.Dto.Azure;

namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>Eine über Azure übergebene Datei, die einem bestehenden Archiveintrag angehängt wird.</summary>
public class DtoImportInfoArchivAdditionalFile : DtoImportInfo
{
    /// <summary>
    /// The existing archive entry the file is attached to.
    /// </summary>
    public int HeaderId { get; set; }
}
