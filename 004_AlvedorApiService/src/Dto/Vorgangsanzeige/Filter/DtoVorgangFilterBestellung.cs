/*
 * Bestellung filter with only the inherited base fields.
 */
namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoVorgangFilterBestellung : DtoVorgangFilterBase
    {
    }
    #endregion
}
