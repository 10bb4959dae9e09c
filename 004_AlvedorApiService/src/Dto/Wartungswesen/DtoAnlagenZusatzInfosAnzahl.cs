/*
 * Pairs a piece of extra info with a count, and tags it with the kind of count.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using Alvedor.Api.Service.Enums.Wartungswesen;

    public class DtoAnlagenZusatzInfosAnzahl
    {
        public string ZusatzInfo { get; set; }

        public int Anzahl { get; set; }

        public ZusatzInfoAnzahlArt Art { get; set; }
    }
}
