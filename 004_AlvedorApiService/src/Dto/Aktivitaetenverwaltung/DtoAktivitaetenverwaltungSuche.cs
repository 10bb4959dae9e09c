/*
 * Activity search request with a status filter type and a paging window. Offset starts at 0 and
 * Count at 30 unless set.
 */
using Alvedor.Api.Service.Enums.Aktivitaeten;

namespace Alvedor.Api.Service.Dto.Aktivitaetenverwaltung
{
    public class DtoAktivitaetenverwaltungSuche : DtoSucheBase
    {
        public AktivitaetenverwaltungSucheStatusFiltertyp Filtertyp { get; set; }

        public int Offset { get; set; }
        public int Count { get; set; } = 30;

    }
}
