/*
 * Links a personnel number to its regular working-time assignments, each with a start date.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Odv
{
    public class DtoPersonalbewertung
    {
        public int PersNr { get; set; }

        public IEnumerable<DtoRegelarbeitszeit> RegelAz { get; set; }
    }
}
