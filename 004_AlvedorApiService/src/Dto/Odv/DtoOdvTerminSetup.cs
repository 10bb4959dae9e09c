/*
 * Supplies the appointment types, as DtoTerminTyp items, for ODV appointment setup.
 */
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Odv
{
    public class DtoOdvTerminSetup
    {
        public IEnumerable<DtoTerminTyp> TerminArten { get; set; }
    }
}
