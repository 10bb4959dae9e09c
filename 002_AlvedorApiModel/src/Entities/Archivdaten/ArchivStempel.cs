/*
 * Stores a named stamp whose content is kept as a string in Daten. It has optional Zugriff and
 * Kennung integers and creation and change audit fields.
 */
using System;

namespace Alvedor.Api.Model.Entities.Archivdaten
{
    public partial class ArchivStempel
    {
        public int Id { get; set; }
        public string Bezeichnung { get; set; }
        public string Daten { get; set; }
        public int? Zugriff { get; set; }
        public int? Kennung { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }
    }
}
