/*
 * Describes one activity for a dashboard tile: its id, its kind, an optional process type and
 * number, its subject and an attached appointment.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Dashboard
{
    public class DtoDashboardKachelAktivitaet
    {
        public int AktivitaetenId { get; set; }
        public string AdrNrGes { get; set; }
        public int ArtId { get; set; }
        /// <summary>
        /// Vorgang is nullable, so an activity can carry no AktivitaetVorgangsart at all.
        /// </summary>
        public Alvedor.Api.Model.Values.AktivitaetVorgangsart? Vorgang { get; set; }
        public string VorgangsNr { get; set; }
        public string Betreff { get; set; }
        public DtoTerminBase Termin { get; set; }
    }
}
