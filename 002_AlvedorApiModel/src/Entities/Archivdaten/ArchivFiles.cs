/*
 * Groups the revisions of one archived file under an archive header, with a NurLink flag. The
 * constructor starts Revisions as an empty HashSet, so callers can add to it without a null check.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Archivdaten
{
    public partial class ArchivFiles
    {
        public ArchivFiles()
        {
            Revisions = new HashSet<ArchivFilesRevision>();
        }

        public int Id { get; set; }
        public int ArchivHeaderId { get; set; }
        public ArchivHeader ArchivHeader { get; set; }
        public bool NurLink { get; set; }

        public ICollection<ArchivFilesRevision> Revisions { get; set; }
    }
}
