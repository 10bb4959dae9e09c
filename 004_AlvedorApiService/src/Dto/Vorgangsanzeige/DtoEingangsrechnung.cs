/*
 * Holds one incoming invoice row for the process display. It has two separate number strings, the
 * invoice date, the creditor address, the subject, the gross amount and the status, each tagged by
 * AlvedorFormatType.
 */
using Alvedor.Api.Model.Values.Eingangsrechnungsbuch;
using Alvedor.Api.Service.Attributes;
using Alvedor.Api.Service.Dto.Adressen;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoEingangsrechnung
    {
        [AlvedorFormatType(DefaultEntityType.String)]
        public string EingangrechnungNummer { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string RechnungNr { get; set; }

        [AlvedorFormatType(DefaultEntityType.Date)]
        public DateTime RechnungDatum { get; set; }

        [AlvedorFormatType(DefaultEntityType.Object, DefaultFormat.Adresse)]
        public DtoAdresse Kreditor { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Betreff { get; set; }

        [AlvedorFormatType(DefaultEntityType.Currency, DefaultFormat.C2)]
        public decimal Brutto { get; set; }

        /// <summary>
        /// Status is not nullable, so an unset status carries the enum's default value. The
        /// attribute string matches the EingangsrechnungStatus dictionary in
        /// DtoVorgangAnzeigeLookups.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Object, "EingangsrechnungStatus")]
        public RechnungStatus Status { get; set; }
    }
}
