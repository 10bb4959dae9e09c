/*
 * A flat, navigation-free read shape of Aufmass data keyed by the string AufmassKey: it repeats as
 * plain values fields that elsewhere are split across AufmassKopf (Kennung, Grunddaten,
 * CheckDate), AufmassNr (Nummer), AufmassBlatt (Blatt) and AufmassPosition (Menge, Ergebnis,
 * Summe, PosKey, Zeile, RechenAnsatz).
 */
using Alvedor.Api.Model.Entities.Position;
using System;

namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public partial class Aufmass
    {
        public string AufmassKey { get; set; }
        public string ProjektNr { get; set; }
        public int? Nummer { get; set; }
        public int? Blatt { get; set; }
        public int? ZwBlatt { get; set; }
        public double? Menge { get; set; }
        public double? Ergebnis { get; set; }
        public DateTime? ErstDatum { get; set; }
        public DateTime? AendDatum { get; set; }
        public double? Summe { get; set; }
        public string PosKey { get; set; }
        public string Zeile { get; set; }
        public string HeaderMK { get; set; }
        public string PosAnzeige { get; set; }
        public string Titel { get; set; }
        /// <summary>
        /// Position is a string here, not the Position entity, and Erlaeuterung and Text carry text
        /// rather than references, so no related objects come with a row.
        /// </summary>
        public string Position { get; set; }
        public string UPosition { get; set; }
        public string Erlaeuterung { get; set; }
        public string RechenAnsatz { get; set; }
        public string Formel { get; set; }
        public string TextNrKey { get; set; }
        public string TextNr { get; set; }
        public string Text { get; set; }
        public string Kennung { get; set; }
        public string BearbeiterErst { get; set; }
        public string BearbeiterAend { get; set; }
        public string Grunddaten { get; set; }
        public DateTime? CheckDate { get; set; }
        public byte[] UpsizeTs { get; set; }
        };
}
