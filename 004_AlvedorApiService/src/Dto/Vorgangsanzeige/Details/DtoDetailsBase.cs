/*
 * Shared header fields of a process detail view; each subclass must supply a concrete
 * KalkulationUebersicht kind through the abstract property.
 */
using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Details
{
    #region Anzeige Vorgang - Neuer Service 

    public abstract class DtoDetailsBase
    {
        public string Nummer { get; set; }

        public string Betreff { get; set; }

        public DtoAbteilung Abteilung { get; set; }

        public DtoKategorie Kategorie { get; set; }

        public abstract DtoKalkulationUebersicht KalkulationUebersicht { get; set; }

    }
    #endregion
}
