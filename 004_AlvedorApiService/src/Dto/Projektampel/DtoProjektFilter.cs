/*
 * Holds the Projektampel list filter: department, sort orders, address display, clerk, category
 * and activity criteria. A follow-up date and time are kept in one shared field. Both
 * Wiedervorlage setters write _wiedervorlgaeDatum, and a non-empty time string is folded into that
 * date. The stored value therefore depends on which setter ran last.
 */
using System;
using System.Globalization;
using Alvedor.Api.Service.Enums.Aktivitaeten;

namespace Alvedor.Api.Service.Dto.Projektampel
{
    public class DtoProjektFilter
    {
        /// <summary>
        /// Backing field shared by both Wiedervorlage setters; it holds the date with the time
        /// already applied.
        /// </summary>
        private DateTime? _wiedervorlgaeDatum;
        private string _wiedervorlgaeUhrzeit;

        public int? AbtNr { get; set; }

        public ProjektSortierung ProjektSortierung { get; set; }

        public AdressAnzeige AdresseAnzeige { get; set; }

        public string Sachbearbeiter { get; set; }

        public string Kategorie { get; set; }

        /// <summary>
        /// Gibt es Aktivitäten welche innerhalb der nächsten x Tage fertig sein sollen?
        /// </summary>
        public int? AktivitaetInnerhalbTage { get; set; }
        public bool AktivitaetMitErledigt { get; set; }
        public AktivitaetSortierung AktivitaetSortierung { get; set; }

        public Zustaendigkeit AktivitaetZustaendigkeit { get; set; }

        public string Kennzeichen { get; set; }
        public bool NurAutoAktivitaeten { get; set; }

        public DateTime? Wiedervorlagedatum
        {
            get => _wiedervorlgaeDatum;
            set
            {
                // A null date becomes the current moment, time included, before any stored time is
                // applied.
                _wiedervorlgaeDatum = value ?? DateTime.Now;

                // When a time string was set earlier, the date is cut to midnight and that time
                // added. For example, any date with 09:30 stored ends at 09:30 of that day.
                if (!string.IsNullOrEmpty(_wiedervorlgaeUhrzeit))
                {
                    _wiedervorlgaeDatum = _wiedervorlgaeDatum?.Date;

                    // ParseExact throws FormatException when the stored string does not match
                    // HH:mm.
                    var uhrzeit = DateTime.ParseExact(_wiedervorlgaeUhrzeit, "HH:mm", CultureInfo.CurrentCulture);

                    _wiedervorlgaeDatum = _wiedervorlgaeDatum?.AddHours(uhrzeit.Hour).AddMinutes(uhrzeit.Minute);
                }
            }
        }

        public string WiedervorlageUhrzeit
        {
            get
            {
                return _wiedervorlgaeUhrzeit;
            }
            set
            {
                _wiedervorlgaeUhrzeit = value;

                // A null or empty time leaves the stored date, and any time already inside it,
                // unchanged.
                if (!string.IsNullOrEmpty(_wiedervorlgaeUhrzeit))
                {
                    // With no date yet, today is used; an existing date keeps its day but drops
                    // its old time before the new one is added.
                    _wiedervorlgaeDatum = _wiedervorlgaeDatum?.Date ?? DateTime.Today;

                    var uhrzeit = DateTime.ParseExact(_wiedervorlgaeUhrzeit, "HH:mm", CultureInfo.CurrentCulture);

                    _wiedervorlgaeDatum = _wiedervorlgaeDatum?.AddHours(uhrzeit.Hour).AddMinutes(uhrzeit.Minute);
                }
            }
        }
    }
}
