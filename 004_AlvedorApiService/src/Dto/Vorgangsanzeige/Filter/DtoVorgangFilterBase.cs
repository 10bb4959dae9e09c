/*
 * Common filter input: result kind, process number, count, offset and a sort choice naming a
 * column id and a direction.
 */
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoVorgangFilterBase
    {
        public ErgebnisArt Art { get; set; }

        public string VorgangNr { get; set; }

        public int Count { get; set; }

        public int Offset { get; set; }

        public DtoVorgangSortierung Sortierung { get; set; }
    };

    #endregion
}
