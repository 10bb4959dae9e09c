/*
 * Appointment kind tied to a Projekt through one reference.
 */
using Alvedor.Api.Model.Entities.Projekt;

namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgTermineProjekt : MontStrgTermine
    {
        public Projekt.Projekt Projekt { get; set; }
    }
}
