/*
 * One node of the archive folder tree. ParentId is nullable, so a node can have no parent.
 * VerzeichnisLinks ties archive headers to this folder; unlike other collections here it is not
 * initialised, so it is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Archivdaten
{
    public partial class ArchivVerzeichnis
    {
        public ArchivVerzeichnis()
        {
        }

        public int Id { get; set; }
        public int? ParentId { get; set; }
        public string Bezeichnung { get; set; }
        public string Beschreibung { get; set; }
        public string Rechte { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }
        public ICollection<ArchivVerzeichnisLink> VerzeichnisLinks { get; set; }
    }
}
