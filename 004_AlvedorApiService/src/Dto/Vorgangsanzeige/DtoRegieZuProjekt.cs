/*
 * Holds one Regie row linked to a project for the process display. It has a number, date, subject,
 * delivery address and status, each tagged by AlvedorFormatType.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Attributes;
using Alvedor.Api.Service.Dto.Adressen;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoRegieZuProjekt
    {
        [AlvedorFormatType(DefaultEntityType.String)]
        public string Nummer { get; set; }

        [AlvedorFormatType(DefaultEntityType.Date)]
        public DateTime Datum { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Betreff { get; set; }

        [AlvedorFormatType(DefaultEntityType.Object, DefaultFormat.Adresse)]
        public DtoAdresse LieferAdresse { get; set; }

        /// <summary>
        /// The type is RegieHauptStatus, but the attribute key is RegieStatus, which matches that
        /// dictionary in DtoVorgangAnzeigeLookups.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Object, "RegieStatus")]
        public RegieHauptStatus Status { get; set; }
    }
}
