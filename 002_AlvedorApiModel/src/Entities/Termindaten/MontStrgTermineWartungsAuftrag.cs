/*
 * Appointment kind tied to a WartAuftraege maintenance order through one reference.
 */
using Alvedor.Api.Model.Entities.Wartung;

namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgTermineWartungsAuftrag : MontStrgTermine
    {
        public WartAuftraege WartungsAuftrag { get; set; }
    }
}
