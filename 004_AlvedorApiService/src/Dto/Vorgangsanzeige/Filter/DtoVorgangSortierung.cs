/*
 * Sort request: a column id plus an ascending or descending direction.
 */
using Alvedor.Api.Service.Enums;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoVorgangSortierung
    {
        public int ColumnId { get; set; }

        public SortierungArt Sortierung { get; set; }
    };

    #endregion
}
