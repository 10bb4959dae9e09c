/*
 * Holds one purchase order row for the process display, with AlvedorFormatType on each property
 * giving its entity type and format. The print date, both delivery dates and the status are
 * nullable, so an order can lack any of them without a default value appearing.
 */
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Service.Attributes;
using Alvedor.Api.Service.Dto.Adressen;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoBestellung
    {
        [AlvedorFormatType(DefaultEntityType.String)]
        public string BestellNr { get; set; }

        [AlvedorFormatType(DefaultEntityType.Date)]
        public DateTime? DruckDatum { get; set; }

        [AlvedorFormatType(DefaultEntityType.Object, DefaultFormat.Adresse)]
        public DtoAdresse Lieferant { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Betreff { get; set; }

        [AlvedorFormatType(DefaultEntityType.Currency, DefaultFormat.C2)]
        public decimal Bestellwert { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Lieferart { get; set; }

        /// <summary>
        /// This is a nullable enum, so null means no progress state. The attribute string matches
        /// the BestellFortschritt dictionary in DtoVorgangAnzeigeLookups.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Object, "BestellFortschritt")]
        public BestellFortschritt? Status { get; set; }

        [AlvedorFormatType(DefaultEntityType.Date)]
        public DateTime? Liefertermin { get; set; }

        [AlvedorFormatType(DefaultEntityType.Date)]
        public DateTime? LieferterminBestaetigt { get; set; }
    }
}
