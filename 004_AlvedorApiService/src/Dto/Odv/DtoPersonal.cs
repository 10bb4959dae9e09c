/*
 * Holds one employee record: personnel number, name, optional start and exit dates, and leave
 * entitlement for the current and previous year. It also holds one nullable working-time figure
 * per weekday and the employee's qualifications.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Odv
{
    public class DtoPersonal
    {
        public int PersonalNr { get; set; }

        public string Name { get; set; }

        public DateTime? Anstellung { get; set; }

        public DateTime? Austritt { get; set; }

        public decimal? Urlaubsanspruch { get; set; }

        public decimal? UrlaubsanspruchVorjahr { get; set; }

        /// <summary>
        /// Nullable, unlike the Arbzt totals in DtoArbeitszeit, so null means no value rather than
        /// zero hours.
        /// </summary>
        public decimal? ArbeitszeitMontag { get; set; }

        public decimal? ArbeitszeitDienstag { get; set; }

        public decimal? ArbeitszeitMittwoch { get; set; }

        public decimal? ArbeitszeitDonnerstag { get; set; }

        public decimal? ArbeitszeitFreitag { get; set; }

        public decimal? ArbeitszeitSamstag { get; set; }

        public decimal? ArbeitszeitSonntag { get; set; }

        public IEnumerable<DtoPersonalQualifikation> Qualifikationen { get; set; }
    }
}
