/*
 * Holds one offer row for the process display. Every property carries an AlvedorFormatType
 * attribute that pairs it with an entity type, and where one is given, a format. Strings, the
 * date, the address, the amount and the number are each tagged their own way.
 */
using Alvedor.Api.Service.Attributes;
using Alvedor.Api.Service.Dto.Adressen;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoAngebot
    {
        [AlvedorFormatType(DefaultEntityType.String)]
        public string AngebotNr { get; set; }

        [AlvedorFormatType(DefaultEntityType.Date)]
        public DateTime Datum { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Betreff { get; set; }

        [AlvedorFormatType(DefaultEntityType.Object, DefaultFormat.Adresse)]
        public DtoAdresse Adresse { get; set; }

        [AlvedorFormatType(DefaultEntityType.Currency, DefaultFormat.C2)]
        public decimal Wert { get; set; }

        [AlvedorFormatType(DefaultEntityType.Number, DefaultFormat.N0)]
        public int? NachtragNr { get; set; }

        /// <summary>
        /// Status is a plain int; the attribute string names the ProjektStatus dictionary of
        /// DtoVorgangAnzeigeLookups, whose int keys fit this value.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Object, "ProjektStatus")]
        public int Status { get; set; }
    }
}
