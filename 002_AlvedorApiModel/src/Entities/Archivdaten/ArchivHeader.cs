/*
 * Central record of an archived document: its subject, type, folder, up to three main addresses, a
 * main process and two references, five user fields, and status and audit fields. Each address
 * number string sits next to its AdrAdressen object. The process and reference kinds use the
 * Bezugsart enum, with Anlagenart counterparts for the maintenance area. The constructor fills
 * Files and Relations with empty HashSets, so both are non-null on a new instance.
 * ArchivVerzeichnisLink stays null until it is assigned.
 */
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Archivdaten
{
    public partial class ArchivHeader
    {
        public ArchivHeader()
        {
            Files = new HashSet<ArchivFiles>();
            Relations = new HashSet<ArchivRelations>();
        }

        public int Id { get; set; }
        public string Betreff { get; set; }
        public string Bemerkung { get; set; }
        public string DokumentTyp { get; set; }
        public int? StrukturFix { get; set; }
        public int? OrdnerId { get; set; }
        /// <summary>
        /// This is a nullable enum, so a header can have no main process kind. HVorgangsNr holds
        /// the matching number as a string.
        /// </summary>
        public Bezugsart? HVorgangsArt { get; set; }
        public string HVorgangsNr { get; set; }
        public string HAdrNrGes1 { get; set; }
        public Adressen.AdrAdressen Hauptadresse1 { get; set; }
        public string HAdrNrGes2 { get; set; }
        public Adressen.AdrAdressen Hauptadresse2 { get; set; }
        public string HAdrNrGes3 { get; set; }
        public Adressen.AdrAdressen Hauptadresse3 { get; set; }
        public Bezugsart? HBezugsArt1 { get; set; }
        public string HBezugsNr1 { get; set; }
        public Bezugsart? HBezugsArt2 { get; set; }
        public string HBezugsNr2 { get; set; }
        public string Kategorie { get; set; }
        public string Benutzerfeld1 { get; set; }
        public string Benutzerfeld2 { get; set; }
        public string Benutzerfeld3 { get; set; }
        public string Benutzerfeld4 { get; set; }
        public string Benutzerfeld5 { get; set; }
        public bool Privat { get; set; }
        public bool ManuellArchiviert { get; set; }
        public bool Geloescht { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }
        /// <summary>
        /// As a nullable bool this has three states: null, true and false.
        /// </summary>
        public bool? Indiziert { get; set; }

        #region Properties used for Wartungswesen
        /// <summary>
        /// Unlike the nullable Bezugsart fields above, these are non-nullable enums. A new header
        /// therefore starts with the enum's default value rather than null.
        /// </summary>
        public Anlagenart HVorgangsArtWartung { get; set; }
        public Anlagenart HBezugsArtWartung1 { get; set; }
        public Anlagenart HBezugsArtWartung2 { get; set; }
        public bool? Pflicht { get; set; }

        #endregion

        public ICollection<ArchivFiles> Files { get; set; }
        public ICollection<ArchivRelations> Relations { get; set; }
        public ArchivVerzeichnisLink ArchivVerzeichnisLink { get; set; }
    }
}
