/*
 * Regie-to-project filter, standalone rather than derived from DtoVorgangFilterBase: same number,
 * count, offset and sort fields, without Art.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using System.ComponentModel.DataAnnotations;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoVorgangFilterRegieZuProjekt
    {
        public string VorgangNr { get; set; }

        public int Count { get; set; }

        public int Offset { get; set; }

        public DtoVorgangSortierung Sortierung { get; set; }
    }
    #endregion
}
