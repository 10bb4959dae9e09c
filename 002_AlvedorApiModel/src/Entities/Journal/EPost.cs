/*
 * Holds one record linked to an optional archive revision id and to a reference given as a type
 * number and a number string. Deletion is described by the required GeloeschtMerker flag together
 * with an optional GeloeschtVon and GeloeschtAm. These follow the same user-and-time pattern as
 * the ErstelltVon/ErstelltAm and UebertragenVon/UebertragenAm pairs. Status, Vorgangsart and
 * Versandart are kept as raw nullable bytes.
 */
using System;

#nullable disable

namespace Alvedor.Api.Model.Entities.Journal
{
    public class EPost
    {
        public int Id { get; set; }
        public int? ArchivFilesRevisionId { get; set; }
        public int? HBezugsArt1 { get; set; }
        public string HBezugsNr1 { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }
        public string GeloeschtVon { get; set; }
        public DateTime? GeloeschtAm { get; set; }
        public bool GeloeschtMerker { get; set; }
        public byte? Status { get; set; }
        public string Kuerzel { get; set; }
        public string Fehler { get; set; }
        public string Betreff { get; set; }
        public string Beschreibung { get; set; }
        public string UebertragenVon { get; set; }
        public DateTime? UebertragenAm { get; set; }
        public byte? Vorgangsart { get; set; }
        public byte? Versandart { get; set; }
        public bool? Direktversand { get; set; }
        public string VersandEMail { get; set; }
    }
}
