/*
 * Joins an archive header to a folder. Both ids are nullable, and each sits next to its object
 * reference.
 */
namespace Alvedor.Api.Model.Entities.Archivdaten
{
    public partial class ArchivVerzeichnisLink
    {
        public int Id { get; set; }
        public int? ArchivHeaderId { get; set; }
        public ArchivHeader ArchivHeader { get; set; }
        public int? VerzeichnisId { get; set; }
        public ArchivVerzeichnis Verzeichnis { get; set; }
    }
}
