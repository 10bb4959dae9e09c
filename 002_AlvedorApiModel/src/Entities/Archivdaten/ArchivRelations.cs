/*
 * Links an archive header to one further reference, given as a Bezugsart kind plus a number and a
 * note. It also carries creation and change audit fields.
 */
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using System;

namespace Alvedor.Api.Model.Entities.Archivdaten
{
    public partial class ArchivRelations
    {
        public int Id { get; set; }
        public int? ArchivHeaderId { get; set; }
        public ArchivHeader ArchivHeader { get; set; }
        public Bezugsart? BezugsArt { get; set; }
        public string BezugsNr { get; set; }
        public string BezugsBemerkung { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }

        #region Properties used for Wartungswesen
        /// <summary>
        /// This is non-nullable, unlike BezugsArt, so it always has a value and takes the enum
        /// default when unset.
        /// </summary>
        public Anlagenart BezugsArtWartung { get; set; }
        
        #endregion
    }
}
