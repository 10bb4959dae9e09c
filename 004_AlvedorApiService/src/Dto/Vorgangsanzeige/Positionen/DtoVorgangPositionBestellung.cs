namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen
{
    #region FEATURE-26927 - Vorgangsanzeige - Positionen  

    public class DtoVorgangPositionBestellung : DtoVorgangPositionBase
    {
        public decimal Liefermenge { get; set; }
    }
    #endregion
}
