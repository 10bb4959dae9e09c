/*
 * Holds one user record as a plain entity with settable properties and three navigation
 * collections. Company and group access run through the join records LogFirmenZugang and
 * LogGruppenZugang, each of which carries a BenutzerId next to a reference back to a LogBenutzer;
 * Aktivitaeten collects WflowAktivitaeten records. The constructor fills every collection with an
 * empty HashSet, so code that adds to them on a new instance needs no null check.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using System;
using System.Collections.Generic;

#nullable disable

namespace Alvedor.Api.Model.Entities.AlvedorUser
{
    public class LogBenutzer
    {
        public LogBenutzer()
        {
            FirmenZugaenge = new HashSet<LogFirmenZugang>();
            GruppenZugaenge = new HashSet<LogGruppenZugang>();
            Aktivitaeten = new HashSet<WflowAktivitaeten>();
        }

        public int Id { get; set; }
        public string Anmeldekuerzel { get; set; }
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        /// <summary>
        /// AdrNrGes is a plain string beside the Adresse reference, and nothing in this class keeps
        /// the two in step, so setting one leaves the other unchanged.
        /// </summary>
        public string AdrNrGes { get; set; }
        public AdrAdressen Adresse { get; set; }
        public bool Grunddaten { get; set; }
        public byte[] Bild { get; set; }
        public string Passwort { get; set; }
        public DateTime? LetzterLogOn { get; set; }
        public DateTime? LetzterLogOff { get; set; }
        public string LoginInfo { get; set; }
        public string WinLogin { get; set; }
        public bool? EigeneRechte { get; set; }
        public short? UseSync { get; set; }
        public string SyncEmailAdresse { get; set; }
        public string SyncBenutzername { get; set; }
        public string SyncPasswort { get; set; }
        public string SyncDomain { get; set; }
        public string SyncURL { get; set; }
        public short? SyncAdresse { get; set; }
        public string SyncAdresseSQL { get; set; }
        public bool? SyncAdresseSQLExpert { get; set; }
        public bool? Aktiv { get; set; }

        public ICollection<LogFirmenZugang> FirmenZugaenge { get; set; }
        public ICollection<LogGruppenZugang> GruppenZugaenge { get; set; }
        public ICollection<WflowAktivitaeten> Aktivitaeten { get; set; }

        /// <summary>
        /// SperrenEnde and FehlerhafteLogOns are only stored here; no locking or counting logic
        /// runs in this class.
        /// </summary>
        public DateTime? SperrenEnde { get; set; }
        public int? FehlerhafteLogOns { get; set; }

        public string ResetEmailAdresse { get; set; }
        public string ResetToken { get; set; }
        public DateTime? ResetTokenValidThru { get; set; }

        public string HashedPassword { get; set; }
        public string Salt { get; set; }
    }
}
