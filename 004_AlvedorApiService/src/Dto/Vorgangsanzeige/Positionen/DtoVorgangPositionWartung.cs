namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen
{
    #region FEATURE-26927 - Vorgangsanzeige - Positionen
    public class DtoVorgangPositionWartung : DtoVorgangPosition
    {
    }
    #endregion
}
