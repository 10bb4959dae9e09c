/*
 * An activity with an id, a label, and a list of int Lohnart keys.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Zeiterfassung
{
    public class DtoTaetigkeit
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }

        public IEnumerable<int> Lohnarten { get; set; }
    }
}
