/*
 * Regie cost overview with no extra parts.
 */
namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Details
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoKalkulationUebersichtRegie : DtoKalkulationUebersicht
    {
        /// <summary>
        /// A new object per read, summing Material, Rohstoff and Lohn; e.g. Einkauf 10, 5 and 20
        /// give 35.
        /// </summary>
        public override DtoKalkulationInfo Gesamt => new DtoKalkulationInfo
        {
            Einkauf = Material.Einkauf + Rohstoff.Einkauf + Lohn.Einkauf,                
            Verkauf = Material.Verkauf + Rohstoff.Verkauf + Lohn.Verkauf
        };
    }
    #endregion
}
