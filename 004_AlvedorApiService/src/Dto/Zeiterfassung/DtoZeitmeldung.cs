using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Enums.Zeiterfassung;
using Newtonsoft.Json;
using System;

namespace Alvedor.Api.Service.Dto.Zeiterfassung
{
    public abstract class DtoZeitmeldungBase
    {
        public int PersonalNr { get; set; }

        public string PersonalName { get; set; }

        public int Lohnart { get; set; }

        public DateTime Datum { get; set; }

        public ArbeitszeitVorgangsart? Vorgangsart { get; set; }

        /// <summary>
        /// Dauer and Start/Ende are separate nullable fields; nothing here derives one from the
        /// other or checks that they agree.
        /// </summary>
        public TimeSpan? Dauer { get; set; }

        public string Vorgangsnummer { get; set; }

        public string Vorgangsbetreff { get; set; }

        public decimal? StdBzwAnzahl { get; set; }

        public decimal? Einzelbetrag { get; set; }

        /// <summary>
        /// Stored as given and not computed from StdBzwAnzahl and Einzelbetrag here, so the three
        /// can disagree.
        /// </summary>
        public decimal? Gesamtbetrag { get; set; }

        public TimeSpan? Start { get; set; }

        public TimeSpan? Ende { get; set; }

        public ArbeitszeitVerarbeitungsart Stundenbuchung { get; set; }

        public string Bemerkung { get; set; }

        /// <summary>
        /// 0 when never set.
        /// </summary>
        public long ServerId { get; set; }

        /// <summary>
        /// Start and stop positions are nullable decimals, unlike the doubles in DtoGeoLocation.
        /// Either pair may be missing on its own.
        /// </summary>
        public decimal? LatStart { get; set; }

        public decimal? LonStart { get; set; }

        public decimal? LatStop { get; set; }

        public decimal? LonStop { get; set; }

        public bool AusZeitApp { get; set; }

        public bool Gruppenteilnehmer { get; set; }
    }

    /// <summary>
    /// Wird vom Button Buchen verwendet
    /// </summary>
    public class DtoZeitbuchung : DtoZeitmeldungBase
    {
        public DtoAdresse Adresse { get; set; }

        public Zeitbuchungsart Herkunft { get; set; }

        public int TaetigkeitSchluessel { get; set; }

        /// <summary>
        /// Wird vom Desktop als Übergabeparameter hereingegeben
        /// </summary>
        public bool DurchBueroGebucht { get; set; }

        public string BemerkungIntern { get; set; }

        /// <summary>
        /// Muss hier sein, da es von innen in Zeiterfassung.cs bestückt werden soll, aber jsonKonform von außen
        /// nicht befüllt werden darf  
        /// </summary>
        [JsonIgnore]
        internal int MontJournId { get; set; }
    }

    /// <summary>
    /// Zeitmeldung auf einen bestimmten Betrag. Eher unübliche Art der Meldung, da in ALVEDOR-Mob alle Meldungen
    /// über DtoZeitbuchung getätigt werden.
    /// </summary>
    public class DtoZeitmeldung : DtoZeitmeldungBase
    {
        /// <summary>
        /// The value reported back as ClientId in DtoZeiterfassungResultSuccess and
        /// DtoZeiterfassungResultError.
        /// </summary>
        public int ClientId { get; set; }

        public string AdrNrGes { get; set; }

        public int TaetigkeitSchluessel { get; set; }
    }
}
