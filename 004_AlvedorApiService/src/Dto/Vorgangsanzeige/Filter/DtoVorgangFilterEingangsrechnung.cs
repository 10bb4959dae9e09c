namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter
{
    #region FEATURE-26927 ALVEDOR-3 Anzeige Vorgang - Neuer Service 

    public class DtoVorgangFilterEingangsrechnung : DtoVorgangFilterBase
    {
    }
    #endregion
}
