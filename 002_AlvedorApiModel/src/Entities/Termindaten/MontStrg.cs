/*
 * Flat appointment row that holds type, status and appointment kind as strings, along with a raw
 * UpsizeTs byte array.
 */
namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrg
    {
        public int TerminId { get; set; }
        public string Art { get; set; }
        public string Typ { get; set; }
        public string Status { get; set; }
        public string TypNr { get; set; }
        public string PersNr { get; set; }
        public string TerminArt { get; set; }
        /// <summary>
        /// WV is nullable here but a plain bool in MontStrgTermine.
        /// </summary>
        public bool? WV { get; set; }
        public string Kurzbezeichnung { get; set; }
        public string Beschreibung { get; set; }
        public string TerminDauertermin { get; set; }
        public bool? Relation { get; set; }
        public string Adresse { get; set; }
        public short? WartMK { get; set; }
        public string WartTerminNr { get; set; }
        /// <summary>
        /// Unlike in MontStrgTermine, these times are stored exactly as set, seconds included.
        /// </summary>
        public DateTime? TerminVon { get; set; }
        public DateTime? TerminBis { get; set; }
        public DateTime? WVDatum { get; set; }
        public byte[] UpsizeTs { get; set; }

    }
}
