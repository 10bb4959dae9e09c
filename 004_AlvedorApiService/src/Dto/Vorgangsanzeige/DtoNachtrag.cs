/*
 * Holds one row of the Nachtrag list for the process display. It has an int number, a description,
 * a status, an amount and two dates, each tagged by AlvedorFormatType.
 */
using Alvedor.Api.Model.Values.Projekt;
using Alvedor.Api.Service.Attributes;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoNachtrag
    {
        [AlvedorFormatType(DefaultEntityType.Number, DefaultFormat.N0)]
        public int Nummer { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Beschreibung { get; set; }

        /// <summary>
        /// The attribute string matches the NachtragStatus dictionary in DtoVorgangAnzeigeLookups.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Object, "NachtragStatus")]
        public NachtragStatus Status { get; set; }

        [AlvedorFormatType(DefaultEntityType.Currency, DefaultFormat.C2)]
        public decimal Wert { get; set; }

        /// <summary>
        /// Erfasst and Beauftragt are nullable each on its own, so either date can be missing.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Date)]
        public DateTime? Erfasst { get; set; }

        [AlvedorFormatType(DefaultEntityType.Date)]
        public DateTime? Beauftragt { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Hinweis { get; set; }
    }
}
