/*
 * Extends the project search result with an activity count that defaults to 3.
 */
using Alvedor.Api.Service.Dto.Projekte;

namespace Alvedor.Api.Service.Dto.Projektampel
{
    public class DtoSearchResultProjektampel : DtoSearchResultProjekt
    {
        public int AnzahlAktivitaeten { get; set; } = 3;
    }
}
