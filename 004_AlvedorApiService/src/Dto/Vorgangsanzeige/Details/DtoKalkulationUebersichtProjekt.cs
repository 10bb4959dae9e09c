/*
 * Project cost overview adding Zubehoer as a fourth part.
 */
namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Details
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoKalkulationUebersichtProjekt : DtoKalkulationUebersicht
    {
        public DtoKalkulationInfo Zubehoer { get; set; } = new DtoKalkulationInfo();

        /// <summary>
        /// Built anew on each read from the four parts, so editing the returned object changes
        /// nothing stored.
        /// </summary>
        public override DtoKalkulationInfo Gesamt => new DtoKalkulationInfo
        {
            Einkauf = Material.Einkauf + Rohstoff.Einkauf + Lohn.Einkauf + Zubehoer.Einkauf,
            Verkauf = Material.Verkauf + Rohstoff.Verkauf + Lohn.Verkauf + Zubehoer.Verkauf
        };
    }
    #endregion
}
