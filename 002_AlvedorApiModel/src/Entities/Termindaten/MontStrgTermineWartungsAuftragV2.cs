/*
 * Appointment kind tied to a RegieWartung, whose Termine collection holds this type.
 */
using Alvedor.Api.Model.Entities.Wartung;

namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgTermineWartungsAuftragV2 : MontStrgTermine
    {
        public Regie.RegieWartung WartungAuftragV2 { get; set; }
    }
}
