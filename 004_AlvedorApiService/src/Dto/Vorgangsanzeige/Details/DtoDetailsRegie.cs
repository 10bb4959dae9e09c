/*
 * Regie detail view with status, Sachbearbeiter and ZuProjekt text.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Details
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoDetailsRegie : DtoDetailsBase
    {
        public RegieHauptStatus Status { get; set; }

        public string Sachbearbeiter { get; set; }

        public string ZuProjekt { get; set; }

        /// <summary>
        /// Defaults to the Regie cost overview, whose Gesamt sums only material, raw material and
        /// wage.
        /// </summary>
        public override DtoKalkulationUebersicht KalkulationUebersicht { get; set; } = new DtoKalkulationUebersichtRegie();
    }
    #endregion
}
