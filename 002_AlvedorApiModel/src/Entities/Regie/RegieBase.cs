/*
 * Shared data of the order entities: Regie and RegieWartung inherit it, and it is exposed through
 * IAuftrag. Nearly every member is a plain property. The one with logic is StatusKey, which joins
 * AuftragStatus, AAuftragStatus and BAuftragStatus into a pipe-separated string on read and splits
 * such a string back into the three on write. StatusKey stores nothing of its own, so setting it
 * changes the three status properties, and setting them changes what it returns.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Position;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Entities.Regie
{
    public abstract class RegieBase : IAuftrag
    {
        public RegieBase()
        {
            // Positionen starts as an empty HashSet, so positions can be added to a new order
            // without a null check.
            Positionen = new HashSet<RegiePos>();
        }

        public string ProjNr { get; set; }
        public DateTime? ProjAnlage { get; set; }
        public RegiePreiskennzeichen? Preiskennzeichen { get; set; }
        public string ProjBezeichnung { get; set; }
        public string ProjAdr { get; set; }
        /// <summary>
        /// Several properties pair a string with an AdrAdressen object: ProjAdr/ProjektAdresse,
        /// RechAdr/RechnungsAdresse and BauHrAdr/BauherrenAdresse. Nothing in this class keeps
        /// either side of a pair in step with the other.
        /// </summary>
        public AdrAdressen ProjektAdresse { get; set; }
        public string RechAdr { get; set; }
        public AdrAdressen RechnungsAdresse { get; set; }
        public string ArchAdr { get; set; }
        public string BauHrAdr { get; set; }
        public AdrAdressen BauherrenAdresse { get; set; }
        public string KoArt { get; set; }
        public string RohstPr { get; set; }
        public string LohnVorg { get; set; }
        public string VerarbVoreinst { get; set; }
        public string Sperrvermerk { get; set; }
        /// <summary>
        /// Entspricht in der alten DB der Spalte ProjEpos LV
        /// </summary>
        public DateTime? RechnungGedruckt { get; set; }
        public DateTime? CheckDate { get; set; }
        public int? Abteilungsnummer { get; set; }
        /// <summary>
        /// As with the addresses, Abteilungsnummer and Abteilung are set independently of each
        /// other.
        /// </summary>
        public ErlGrp Abteilung { get; set; }
        public string ZuProjNr { get; set; }
        public string ExterneAuftragsnr { get; set; }
        public string ECheck { get; set; }
        /// <summary>
        /// Entspricht der DB-Feld bzw. Spalte AZ.
        /// </summary>
        public string MareonKey { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Info3 { get; set; }
        public DateTime? SyncIN { get; set; }
        public DateTime? SyncOUT { get; set; }
        public string SachBearb { get; set; }
        public string Auftraggeber { get; set; }
        public string MittelLohn { get; set; }
        /// <summary>
        /// Entspricht der Spalte RegiePos KarP, wird zum Zeitpunkt der Erstellung gesetzt
        /// </summary>
        public string KategorieId { get; set; }
        /// <summary>
        /// Entspricht der Spalte RegiePos KarP, wird zum Zeitpunkt der Erstellung gesetzt
        /// </summary>
        public KategorienVerzeichnisStruktur Kategorie { get; set; }

        /// <summary>
        /// Kombination der Spalten (Calculated Colum), Die Struktur setzt sich so zusammen: (colAptStatus+'|'+colARAufG_A_HS_NU+'|'+ColBStatus)
        /// </summary>
        public string StatusKey
        {
            // A null part becomes empty text. With AuftragStatus null, AAuftragStatus 2 and
            // BAuftragStatus 0, the key is "|2|0". The enum is written as its number, not its
            // name.
            get { return $"{(int?)AuftragStatus}|{AAuftragStatus}|{BAuftragStatus}";  }
            set
            {
                // Null or empty input does not clear the status; it sets all three parts to the
                // fixed default members named below.
                if (string.IsNullOrEmpty(value))
                {
                    AuftragStatus = RegieHauptStatus.NochNichtVergeben;
                    AAuftragStatus = (int)RegieAuftragStatusHilfsfeld.NochNichtVergben;
                    BAuftragStatus = (int)RegieAuftragStatusEigeneHilfsfeld.Standard;
                }
                else
                {
                    // A non-empty value without a pipe changes nothing and raises no error.
                    if (value.Contains("|"))
                    {
                        // Empty parts become null, so "|2|0" reads back as null, 2, 0. Any
                        // non-empty part that is not an integer makes int.Parse throw
                        // FormatException.
                        var values = value.Split('|').Select(v => string.IsNullOrEmpty(v) ? (int?)null : int.Parse(v)).ToList();
                        // A value with any number of parts other than three, such as "1|2", is
                        // ignored and leaves the current status unchanged.
                        if (values != null && values.Count == 3)
                        {
                            // The first number is cast to RegieHauptStatus as it stands, with no
                            // check that the enum defines it. So "3|1|0" stores whatever enum
                            // value 3 is.
                            AuftragStatus = (RegieHauptStatus?)values[0];
                            AAuftragStatus = values[1];
                            BAuftragStatus = values[2];
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Entspricht der Spalte ProjE BStatus
        /// </summary>
        public int? BAuftragStatus { get; set; }
        /// <summary>
        /// Entspricht der Spalte ProjE APT. Ist ein Hauptstatus
        /// </summary>
        public RegieHauptStatus? AuftragStatus { get;  set; }
        /// <summary>
        /// Entspricht der Spalte ProjE A — RA HS NU. Ist ein Subtatus
        /// </summary>
        public int? AAuftragStatus { get;  set; }
        public string CreateUser { get; set; }
        public DateTime? CreateDate { get; set; }
        public string EditUser { get; set; }
        public DateTime? EditDate { get; set; }
        public string RechnungNr { get; set; }

        public string Qualifikation { get; set; }
        public string Benutzer1 { get; set; }
        public int? KonvertierungsFlag { get; set; }
        public bool Wartung { get; set; }
        /// <summary>
        /// Each RegiePos points back to its order through RegiePos.Regieauftrag; this class does
        /// not link the two sides itself.
        /// </summary>
        public ICollection<RegiePos> Positionen { get; set; }
        public long? RechnungAdresseAnsprechpartnerId { get; set; }
        public long? LieferAdresseAnsprechpartnerId { get; set; }
        public long? KommissionAdresseAnsprechpartnerId { get; set; }
    }
}
