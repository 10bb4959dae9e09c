/*
 * Extends the base activity with Projektampel data: mail address, main or sub flags, Art,
 * milestone date and users.
 */
using System;
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Projektampel
{
    public class DtoProjektampelAktivitaet : DtoAktivitaetBase
    {
        public string EMailAdresse { get; set; }

        /// <summary>
        /// Liegt ein Bezugsdatum vor
        /// </summary>
        public DateTime? BezugsDatum => DatumZuErledigenBis ?? MeilensteinDatum ?? ProjektBeginn;

        /// <summary>
        /// Left out of JSON, yet it still feeds BezugsDatum as its last fallback after
        /// DatumZuErledigenBis and MeilensteinDatum.
        /// </summary>
        [JsonIgnore]
        public DateTime? ProjektBeginn { get; set; }

        public bool IsHauptAktivitaet { get; set; }

        public bool IsUnterAktivitaet { get; set; }

        public DtoArtBase Art { get; set; }

        public DateTime? MeilensteinDatum { get; set; }

        /// <summary>
        /// Starts as an empty array, so callers can iterate without a null check.
        /// </summary>
        public IEnumerable<DtoUser> Users { get; set; } = Array.Empty<DtoUser>();
    }
}
