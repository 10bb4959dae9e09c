/*
 * Holds one invoice row for the process display, with AlvedorFormatType on each property. It holds
 * the number, date, kind, subject, address, amounts, payment and dunning state, department and a
 * project number. Enum values are tagged with string keys that match dictionaries in
 * DtoVorgangAnzeigeLookups.
 */
using Alvedor.Api.Model.Values.Journal;
using Alvedor.Api.Service.Attributes;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoRechnung
    {
        [AlvedorFormatType(DefaultEntityType.String)]
        public string RechnungNr { get; set; }

        [AlvedorFormatType(DefaultEntityType.Date)]
        public DateTime Datum { get; set; }

        [AlvedorFormatType(DefaultEntityType.Object, "RechnungArt")]
        public RechnungArt Art { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Betreff { get; set; }

        [AlvedorFormatType(DefaultEntityType.Object, DefaultFormat.Adresse)]
        public DtoAdresse Adresse { get; set; }

        [AlvedorFormatType(DefaultEntityType.Currency, DefaultFormat.C2)]
        public decimal BruttoBetrag { get; set; }

        /// <summary>
        /// Unlike BruttoBetrag, this amount is nullable; null means no value is given rather than
        /// 0.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Currency, DefaultFormat.C2)]
        public decimal? Restforderung { get; set; }

        [AlvedorFormatType(DefaultEntityType.Object, "ZahlungStatus")]
        public ZahlungStatus ZahlungStatus { get; set; }

        /// <summary>
        /// The attribute key is MahnungStatus, not the property name MahnStatus. It is that key
        /// which matches the MahnungStatus dictionary in DtoVorgangAnzeigeLookups. The enum is
        /// nullable, so null leaves nothing to look up.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Object, "MahnungStatus")]
        public MahnStatus? MahnStatus { get; set; }

        /// <summary>
        /// This is tagged with the Abteilung format and holds a DtoAbteilung object instead of
        /// text.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Object, DefaultFormat.Abteilung)]
        public DtoAbteilung Abteilung { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string ZuProjNr { get; set; }
    }
}
