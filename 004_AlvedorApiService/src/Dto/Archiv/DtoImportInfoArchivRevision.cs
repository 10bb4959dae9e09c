using Alvedor.Api.Service.Dto.Azure;

namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>Eine über Azure übergebene Datei, die als neue Revision einer Archivdatei abgelegt wird.</summary>
public class DtoImportInfoArchivRevision : DtoImportInfo
{
    public int HeaderId { get; set; }

    /// <summary>
    /// Together with HeaderId, this points to the archive file that gets the new revision.
    /// </summary>
    public int RevisionId { get; set; }
}
