/*
 * Adds Liefermenge without a format attribute; a column on it gets null Format and EntityType.
 */
namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen
{
    #region Vorgangsanzeige - Positionen  

    public class DtoVorgangPositionBestellung : DtoVorgangPositionBase
    {
        public decimal Liefermenge { get; set; }
    }
    #endregion
}
