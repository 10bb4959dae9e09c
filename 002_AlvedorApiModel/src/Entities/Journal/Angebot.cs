/*
 * Holds one offer header: its number and key, a creation date, an optional department number with
 * an ErlGrp reference, and the address key AngAdresse with an AdrAdressen reference. The totals
 * are nullable doubles, while MwstSatz is a nullable float, so arithmetic that mixes them needs
 * conversions and handling for null. The status appears three times: AngStatus is a required int,
 * and AAngStatus and BAngStatus are nullable. AngArt is typed as HauptvorgangArt rather than as a
 * raw number.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Values;
using System;

#nullable disable

namespace Alvedor.Api.Model.Entities.Journal
{
    public class Angebot
    {
        public string AngebotsNr { get; set; }
        public string AngebotKey { get; set; }
        public DateTime? Erstellungsdatum { get; set; }
        public int? AbtNr { get; set; }
        public ErlGrp Abteilung { get; set; }

        public double? Materialwert { get; set; }
        public double? Lohnwert { get; set; }
        public double? LohnStd { get; set; }
        public double? ZuAbschlagWert { get; set; }
        public double? UStBasis { get; set; }
        public double? UStWert { get; set; }
        public double? Bruttowert { get; set; }

        public string ProjektNr { get; set; }
        public string Betreff { get; set; }
        public string Nachtrag { get; set; }
        public string AngAdresse { get; set; }
        public AdrAdressen Adresse { get; set; }
        public string Auswahl { get; set; }
        public string Berechnungwerte { get; set; }
        public int AngStatus { get; set; }
        public HauptvorgangArt AngArt { get; set; }
        public string Bemerkung { get; set; }
        public bool? AngebotInFw { get; set; }
        /// <summary>
        /// BenutzerId is a string here, while LogBenutzer.Id is an int, so matching the two needs a
        /// conversion.
        /// </summary>
        public string BenutzerId { get; set; }
        public float? MwstSatz { get; set; }
        public bool? Konv2Euro { get; set; }
        public string SachBearb { get; set; }
        public string AuftrNr { get; set; }
        public string ZusAdr { get; set; }
        public string RechAdr { get; set; }
        public string Kategorie { get; set; }
        public short? NachtragsNr { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Info3 { get; set; }
        public int? AAngStatus { get; set; }
        public int? BAngStatus { get; set; }
        public DateTime? ABDruckDatum { get; set; }
    }
}
