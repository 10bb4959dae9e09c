/*
 * Maintenance detail view built on the Regie view, so it inherits its status, Sachbearbeiter,
 * ZuProjekt and Regie cost overview, and adds plant, origin and free-text fields.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Details
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoDetailsWartung : DtoDetailsRegie
    {
        public string AnlageNr { get; set; }

        public Anlagenart AnlageArt { get; set; }

        public string AnlageBezeichnung { get; set; }

        public Herkunft Herkunft { get; set; }

        public HerkunftArt ErzeugungArt { get; set; }

        public string InfoFuerMonteur { get; set; }

        public string Detailbeschreibung { get; set; }

        public string DetailsNachunternehmer { get; set; }
    }
    #endregion
}
