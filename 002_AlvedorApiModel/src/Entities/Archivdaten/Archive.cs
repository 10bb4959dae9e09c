/*
 * Describes one storage archive by name, path, integer type and attribute, with audit fields and
 * details of its last indexing run. It also has three free fields of string, int and date type.
 * ArchivFilesRevision.ArchivId refers to rows of this kind through their int Id.
 */
using System;

namespace Alvedor.Api.Model.Entities.Archivdaten
{
    public partial class Archive
    {
        public Archive()
        {
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Pfad { get; set; }
        public int Typ { get; set; }
        public string Bemerkung { get; set; }
        public int Attribut { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public string IndizierungVon { get; set; }
        public DateTime? IndizierungAm { get; set; }
        public int? IndizierungArt { get; set; }
        public string FreiFeld1 { get; set; }
        public int? FreiFeld2 { get; set; }
        public DateTime? FreiFeld3 { get; set; }
    }
}
