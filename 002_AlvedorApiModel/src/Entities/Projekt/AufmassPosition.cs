/*
 * One measured line of an AufmassBlatt, tying a PosKey and Position to Menge, Ergebnis and Summe
 * values, a RechenAnsatz, optional text references and a MassenAufnahme. It is the leaf of the
 * chain AufmassKopf, AufmassNr, AufmassBlatt, AufmassPosition. Position here resolves to the
 * Projekt.Position class, since a type in the enclosing namespace wins over the imported Position
 * namespace.
 */
using Alvedor.Api.Model.Entities.Position;
using System;

namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public partial class AufmassPosition
    {
        public int AufmassPositionId { get; set; }
        public int? AufmassBlattNrId { get; set; }
        public AufmassBlatt Blatt { get; set; }
        public double? Menge { get; set; }
        public double? Ergebnis { get; set; }
        public double? Summe { get; set; }
        public string PosKey { get; set; }
        public Position Position { get; set; }
        public string Zeile { get; set; }
        public int? ZeileN { get; set; }
        public int? AufmassErlaeuterungId { get; set; }
        /// <summary>
        /// Erlaeuterung and ZeilenText share the type AufmassErlaeuterungZeilenText, each with its
        /// own nullable id, so one text row can serve either role.
        /// </summary>
        public AufmassErlaeuterungZeilenText Erlaeuterung { get; set; }
        public int? AufmassZeilenTextId { get; set; }
        public AufmassErlaeuterungZeilenText ZeilenText { get; set; }
        public string RechenAnsatz { get; set; }
        public string Bemerkung { get; set; }
        public string Raum { get; set; }
        public int? MassenId { get; set; }
        public AufmassMassenAufnahme MassenAufnahme { get; set; }
        public string Benutzer1 { get; set; }
        public string Benutzer2 { get; set; }
        public string Benutzer3 { get; set; }
        public string Benutzer4 { get; set; }
        public string Benutzer5 { get; set; }
        public string Benutzer6 { get; set; }
        public string Benutzer7 { get; set; }
        public string Benutzer8 { get; set; }
        public string Benutzer9 { get; set; }
        public string Benutzer10 { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }
    }
}
