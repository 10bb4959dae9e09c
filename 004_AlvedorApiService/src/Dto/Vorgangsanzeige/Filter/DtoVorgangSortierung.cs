using Alvedor.Api.Service.Enums;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter
{
    #region FEATURE-26927 ALVEDOR-3 Anzeige Vorgang - Neuer Service 

    public class DtoVorgangSortierung
    {
        public int ColumnId { get; set; }

        public SortierungArt Sortierung { get; set; }
    };

    #endregion
}
