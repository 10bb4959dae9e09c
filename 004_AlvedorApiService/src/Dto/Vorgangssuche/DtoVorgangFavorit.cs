/*
 * Identifies a favourite process by its result kind and number.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangFavorit
    {
        public ErgebnisArt Art { get; set; }
        public string VorgangNr { get; set; }
    }
}
