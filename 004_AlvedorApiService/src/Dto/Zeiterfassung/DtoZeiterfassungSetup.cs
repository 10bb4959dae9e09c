/*
 * Setup data for time recording: activities, Lohnarten, settings, lookup tables and the
 * time-of-day activity key. The Mfr variant adds one employee's number and regular working time.
 * Lookups is created together with the setup and cannot be replaced, although both of its
 * dictionaries are null until assigned. A separate class collects lists of invalid personnel
 * numbers, activities, Lohnarten, client ids, projects, orders and closed days.
 */
using Alvedor.Api.Service.Dto.Personal;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Zeiterfassung
{
    public class DtoZeiterfassungSetup
    {
        public IEnumerable<DtoTaetigkeit> Taetigkeiten { get; set; }

        public IEnumerable<DtoLohnart> Lohnarten { get; set; }

        public DtoEinstellungen Einstellungen { get; set; }

        /// <summary>
        /// Get-only with an initializer, so every setup has a lookups object, but its two
        /// dictionaries stay null until someone assigns them.
        /// </summary>
        public DtoZeiterfassungLookups Lookups { get; } = new DtoZeiterfassungLookups();

        public int TageszeitTaetigkeitsschluessel { get; set; }
    }

    public class DtoZeiterfassungSetupMfr : DtoZeiterfassungSetup
    {
        public int PersonalNr { get; set; }

        public DtoRegelarbeitszeit Regelarbeitszeit { get; set; }
    }

    public class DtoZeiterfassungLookups
    {
        /// <summary>
        /// Schlüssel ist die Fehlernummer, Wert die von der App anzuzeigende Fehlermeldung
        /// </summary>
        public IDictionary<int, string> Fehlernummern { get; set; }

        /// <summary>
        /// Schlüssel ist die ZeitkontoEintragArt.Wert (siehe ZeitkontoEintragArt), Wert die von der App anzuzeigende Zeitkonto-Eintrag-Art
        /// </summary>
        public IDictionary<int, string> ZeitkontoEintragArten { get; set; }
    }

    public class DtoZeiterfassungInvalidateObjects
    {
        /// <summary>
        /// Every list here starts empty, so callers can add entries directly without creating the
        /// lists first.
        /// </summary>
        public IList<int> UngueltigePersonalNummern { get; set; } = new List<int>();

        public IList<int> UngueltigeTaetigkeiten { get; set; } = new List<int>();

        public IList<int> UngueltigeLohnarten { get; set; } = new List<int>();

        public IList<int> UngueltigeFesteLohnarten { get; set; } = new List<int>();

        public IList<int> UngueltigeClientIdsFromMontageauftragNummer { get; set; } = new List<int>();

        public IList<int> UngueltigeClientIdsFromMontageauftragArt { get; set; } = new List<int>();

        public IList<string> UngueltigeProjekte { get; set; } = new List<string>();

        public IList<string> UngueltigeRegieauftraege { get; set; } = new List<string>();

        public IList<string> UngueltigeWartungsauftraege { get; set; } = new List<string>();

        /// <summary>
        /// Unlike the other lists, this one holds whole DtoZeitmeldung objects rather than bare
        /// numbers or strings.
        /// </summary>
        public IList<DtoZeitmeldung> UngueltigeTageProPersonalAbgeschlossen { get; set; } = new List<DtoZeitmeldung>();
    }
}
