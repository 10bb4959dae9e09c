/*
 * Appointment setup bundle: statuses, types, settings, and whether only self-created appointments
 * may be edited.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Termin
{
    public class DtoTerminSetup
    {
        public IEnumerable<DtoTerminStatus> TerminStatus { get; set; }
        public IEnumerable<DtoTerminTyp> TerminTypen { get; set; }

        public DtoTerminEinstellungen Einstellungen { get; set; }

        public bool NurSelbstErstellteTermineAenderbar { get; set; }
    }
}
