/*
 * Holds one assembly order row for the process display, with AlvedorFormatType on every property.
 * It combines text fields, the creation date, an appointment object, a status and planned hours.
 */
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Attributes;
using Alvedor.Api.Service.Dto.Termin;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoMontageauftrag
    {
        [AlvedorFormatType(DefaultEntityType.String)]
        public string MontageauftragNr { get; set; }

        [AlvedorFormatType(DefaultEntityType.Date)]
        public DateTime Anlagedatum { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Betreff { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Hauptmonteur { get; set; }

        /// <summary>
        /// The property is typed as DtoTerminBase and tagged with the Termin format, so any subtype
        /// of that class can be assigned here.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Object, DefaultFormat.Termin)]
        public DtoTerminBase Termin { get; set; }

        [AlvedorFormatType(DefaultEntityType.Object, "MontageauftragStatus")]
        public Status Status { get; set; }

        /// <summary>
        /// Planned hours are nullable and formatted N2; null means no value rather than zero.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Number, DefaultFormat.N2)]
        public decimal? PlanStunden { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string InterneBemerkung { get; set; }
    }
}
