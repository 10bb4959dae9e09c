/*
 * Filter for Angebot lists; it adds nothing to the inherited base fields.
 */
using System.ComponentModel.DataAnnotations;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoVorgangFilterAngebot : DtoVorgangFilterBase
    {
    }
    #endregion
}
