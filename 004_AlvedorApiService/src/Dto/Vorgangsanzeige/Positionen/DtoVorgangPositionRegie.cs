/*
 * Regie position with no fields beyond DtoVorgangPosition.
 */
namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen
{
    #region Vorgangsanzeige - Positionen
    public class DtoVorgangPositionRegie : DtoVorgangPosition
    {
    }
    #endregion
}
