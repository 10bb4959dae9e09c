/*
 * Search results for time recording. A wrapper holds the hits plus a flag saying whether inactive
 * ones exist. A base hit describes a process with its address and an Anlage date that is left out
 * of JSON. A subclass adds appointment details and participants. A separate small record pairs a
 * Montageauftrag number with a process number and an optional Vorgangsart.
 */
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Enums.Zeiterfassung;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Zeiterfassung
{
    public class DtoSearchResultZeiterfassungKomplett
    {
        public IEnumerable<DtoSearchResultZeiterfassung> SearchResultZeiterfassung { get; set; }

        public bool InaktiveVorhanden { get; set; }
    }

    public class DtoSearchResultZeiterfassung
    {
        public SearchResultVorgangsart Vorgangsart { get; set; }

        public string Vorgangsnummer { get; set; }

        public string Betreff { get; set; }

        public string ExtAuftragsNummer { get; set; }

        public string Kategorie { get; set; }

        public string Auftraggeber { get; set; }

        public DtoAdresse Adresse { get; set; }

        /// <summary>
        /// Sortierung nach Anlage-Datum; Keine Ausgabe im JSON nötig
        /// </summary>
        [JsonIgnore]
        public DateTime? Anlage { get; set; }
    }

    public class DtoSearchResultZeiterfassungMaj
    {
        public string Montageauftragsnummer { get; set; }

        public string VorgangsNr { get; set; }

        /// <summary>
        /// Nullable, so a record can carry no Vorgangsart.
        /// </summary>
        public Vorgangsart? Vorgangsart { get; set; }
    }

    /// <summary>
    /// Inherits every field of the base hit, so appointment hits and plain hits can share one
    /// collection of DtoSearchResultZeiterfassung.
    /// </summary>
    public class DtoSearchResultZeiterfassungTermin : DtoSearchResultZeiterfassung
    {
        public int TerminId { get; set; }

        public DateTime? TerminVon { get; set; }

        public DateTime? TerminBis { get; set; }

        public string TerminBetreff { get; set; }

        public string Beschreibung { get; set; }

        public string WartTerminNr { get; set; }

        /// <summary>
        /// Starts as an empty list, so participants can be added without a null check; the setter
        /// can still replace the list.
        /// </summary>
        public ICollection<DtoTerminTeilnehmer> MontStrgPers { get; set; } = new List<DtoTerminTeilnehmer>();
    }
}
