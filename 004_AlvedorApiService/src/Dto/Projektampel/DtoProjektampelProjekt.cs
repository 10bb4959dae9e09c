/*
 * Extends the project DTO with Projektampel data: begin date, address, category, clerk, sales,
 * order sum, department and activities.
 */
using System;
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Projekte;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Projektampel
{
    public class DtoProjektampelProjekt : DtoProjekt
    {
        public DateTime? Beginn { get; set; }

        // Adresse
        public DtoAdresse Adresse { get; set; }

        // Kategorie
        public DtoKategorie Kategorie { get; set; }

        /// <summary>
        /// Serialized under the JSON name sachbearbeiter instead of the property name.
        /// </summary>
        [JsonProperty("sachbearbeiter")]
        public string SachBearb { get; set; }

        public string Vertrieb { get; set; }

        public decimal? Auftragssumme { get; set; }

        // Abteilung
        public DtoAbteilung Abteilung { get; set; }

        /// <summary>
        /// Starts as an empty HashSet, so callers can iterate without a null check.
        /// </summary>
        public IEnumerable<DtoProjektampelAktivitaet> Aktivitaeten { get; set; } = new HashSet<DtoProjektampelAktivitaet>();
    }
}
