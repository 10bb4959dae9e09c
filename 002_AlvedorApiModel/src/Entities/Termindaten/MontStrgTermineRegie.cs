/*
 * Appointment kind tied to a Regie order; Regie.Termine holds this type.
 */
using Alvedor.Api.Model.Entities.Regie;

namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgTermineRegie : MontStrgTermine
    {
        public Regie.Regie Regie { get; set; }
    }
}
