/*
 * Adds price and work-time fields to a process position. Unlike the decimal amounts elsewhere in
 * the display DTOs, these prices are double?, and null means no price. Arbeitszeit is passed on as
 * formatted text.
 */
using Alvedor.Api.Service.Attributes;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen
{
    public class DtoVorgangPosition : DtoVorgangPositionBase
    {
        [AlvedorFormatType(DefaultEntityType.Currency, DefaultFormat.C2)]
        public double? Einzelpreis { get; set; }

        [AlvedorFormatType(DefaultEntityType.Currency, DefaultFormat.C2)]
        public double? Gesamtpreis { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Arbeitszeit { get; set; }
    }
}
