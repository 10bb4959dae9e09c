/*
 * Appointment id with optional start and end times.
 */
using System;

namespace Alvedor.Api.Service.Dto.Termin
{
    public class DtoTerminBase
    {
        public int TerminId { get; set; }
        public DateTime? TerminVon { get; set; }
        public DateTime? TerminBis { get; set; }
    }
}
