/*
 * Appointment defaults: new appointments start as Frei and reminders fire 15 minutes ahead; the
 * nullable flags let a setting stay unset instead of being false.
 */
using Alvedor.Api.Model.Values;
using System;

namespace Alvedor.Api.Service.Dto.Termin
{
    public class DtoTerminEinstellungen
    {
        public TerminStatus DefaultStatus { get; set; } = TerminStatus.Frei;

        public bool? AutomatischeErinnerung { get; set; }
        public TimeSpan AutomatischeErinnerungsZeit { get; set; } = TimeSpan.FromMinutes(15);

        public bool? KernarbeitszeitTagesansicht { get; set; }
        /// <summary>
        /// Core working time is given as a start time plus a length in whole hours.
        /// </summary>
        public TimeSpan? KernarbeitszeitStart { get; set; }
        public int? KernarbeitszeitStunden { get; set; }

        public bool? PruefeTerminueberschneidung { get; set; }
    }
}
