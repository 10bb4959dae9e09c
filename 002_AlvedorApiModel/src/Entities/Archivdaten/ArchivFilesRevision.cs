/*
 * Describes one stored revision of an archived file: its parent file and archive, revision number,
 * name and extension, zip container, link-only URL, alternative location, creator and size.
 */
using System;

namespace Alvedor.Api.Model.Entities.Archivdaten
{
    public partial class ArchivFilesRevision
    {
        public int Id { get; set; }
        /// <summary>
        /// This is nullable, so a revision can exist without a parent ArchivFiles row, while
        /// ArchivId is a required int.
        /// </summary>
        public int? ArchivFileId { get; set; }
        public ArchivFiles ArchivFile { get; set; }
        public int ArchivId { get; set; }
        public Archive Archiv { get; set; }
        public int Revision { get; set; }
        public string Dateiname { get; set; }
        public int? DateiLfdNr { get; set; }
        public string Dateiendung { get; set; }
        public string ZipName { get; set; }
        public bool ZipLocked { get; set; }
        public string Bemerkung { get; set; }
        public string NurLinkURL { get; set; }
        public bool Alt { get; set; }
        public string AltURL { get; set; }
        public string AltInfo { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }
        public bool? IsUploaded { get; set; }
        /// <summary>
        /// This is nullable, so null means no size is recorded. A long holds sizes beyond the int
        /// limit of 2,147,483,647 bytes.
        /// </summary>
        public long? SizeInByte { get; set; }
    }
}
