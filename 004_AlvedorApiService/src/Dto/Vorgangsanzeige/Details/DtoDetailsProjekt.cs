/*
 * Project detail view adding status, sales, order sum, order date and submission date.
 */
using Alvedor.Api.Model.Values;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Details
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoDetailsProjekt : DtoDetailsBase
    {
        public ProjektHauptstatus Status { get; set; }

        public string Vertrieb { get; set; }

        public decimal? AuftragSumme { get; set; }

        public DateTime? AuftragDatum { get; set; }

        public DateTime? SubmissionDatum { get; set; }

        /// <summary>
        /// Starts with a project cost overview, whose Gesamt also sums Zubehoer; the setter lets it
        /// be replaced.
        /// </summary>
        public override DtoKalkulationUebersicht KalkulationUebersicht { get; set; } = new DtoKalkulationUebersichtProjekt();
    }
    #endregion
}
