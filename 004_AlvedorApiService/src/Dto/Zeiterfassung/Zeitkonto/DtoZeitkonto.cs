/*
 * Summarizes a time account: target and actual hours with their difference, plus blocks for
 * vacation, flexitime and sick days. Each block carries its bookings through a shared abstract
 * base. The vacation entitlement and vacation remainder are computed from stored numbers, while
 * the flexitime remainder is a plain settable value.
 */
using Alvedor.Api.Model.Values.Zeiterfassung;
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Zeiterfassung.Zeitkonto
{
    public class DtoGleitzeit : DtoZeitbuchung
    {
        public decimal UebertragVorjahr { get; set; }

        public decimal GebuchtBisHeute { get; set; }

        public decimal GebuchtBisJahresende { get; set; }

        public decimal VerbleibenderAnspruch { get; set; }
    }

    public class DtoKranktage : DtoZeitbuchung
    {
        public decimal Vorjahr { get; set; }

        public decimal AktuellesJahr { get; set; }
    }

    public class DtoUrlaub : DtoZeitbuchung
    {
        public decimal UebertragVorjahr { get; set; }

        public decimal AnspruchLaufendesJahr { get; set; }

        public decimal Jahresurlaubsanspruch => UebertragVorjahr + AnspruchLaufendesJahr;

        public decimal GebuchtBisHeute { get; set; }
        
        public decimal GebuchtBisJahresende { get; set; }

        /// <summary>
        /// Computed from the bookings up to year end, not up to today: a carry-over of 5 plus 25
        /// for the current year gives 30, and 12 booked to year end leaves 18.
        /// </summary>
        public decimal VerbleibenderAnspruch => Jahresurlaubsanspruch - GebuchtBisJahresende;
    }

    public abstract class DtoZeitbuchung
    {
        /// <summary>
        /// Defaults to an empty array, so a new block has no bookings rather than null.
        /// </summary>
        public IEnumerable<DtoZeitkontoBuchung> Buchungen { get; set; } = Array.Empty<DtoZeitkontoBuchung>();
    }

    public class DtoZeitkonto
    {
        public decimal SollStunden { get; set; }

        public decimal IstStunden { get; set; }

        /// <summary>
        /// Target minus actual, so the result is positive when fewer hours were worked than
        /// required: 160 − 150 = 10.
        /// </summary>
        public decimal SollIstDifferenz => SollStunden - IstStunden;

        public DtoUrlaub Urlaub { get; set; } = new DtoUrlaub();

        public DtoGleitzeit Gleitzeit { get; set; } = new DtoGleitzeit();

        public DtoKranktage Kranktage { get; set; } = new DtoKranktage();
    }

    public class DtoZeitkontoBuchung
    {
        public ZeitkontoEintragArt EintragArt { get; set; }

        public int Lohnart { get; set; }

        public decimal IstStunden { get; set; }

        public decimal Tage { get; set; }

        public DateTime Datum { get; set; }
    }
}
