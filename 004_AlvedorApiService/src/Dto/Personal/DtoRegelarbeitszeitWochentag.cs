/*
 * Gives one weekday, as System.DayOfWeek, its target hours and up to three nullable time blocks.
 */
using System;

namespace Alvedor.Api.Service.Dto.Personal
{
    public class DtoRegelarbeitszeitWochentag
    {
        /// <summary>
        /// Stored next to the blocks, not computed from them, so the two can differ.
        /// </summary>
        public decimal? Regelarbeitszeit { get; set; }

        public TimeSpan? Block1Von { get; set; }

        public TimeSpan? Block1Bis { get; set; }

        public TimeSpan? Block2Von { get; set; }

        public TimeSpan? Block2Bis { get; set; }

        public TimeSpan? Block3Von { get; set; }

        public TimeSpan? Block3Bis { get; set; }

        public DayOfWeek Wochentag { get; set; }
    }
}
