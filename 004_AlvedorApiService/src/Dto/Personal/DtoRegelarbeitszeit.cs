/*
 * Describes a regular working-time model by id and label, with weekday entries in Wochentag;
 * nothing here enforces one entry per day.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Personal
{
    public class DtoRegelarbeitszeit
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }

        public IEnumerable<DtoRegelarbeitszeitWochentag> Wochentag { get; set; }
    }
}
