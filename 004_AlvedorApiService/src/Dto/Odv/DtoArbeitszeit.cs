/*
 * Describes a weekly working-time model by id and label. For each weekday, Monday through Sunday
 * by German abbreviation, it stores up to three time blocks as nullable Von and Bis pairs plus a
 * non-nullable decimal Arbzt total. The class only stores values. It checks no block order and
 * does not compute the daily total from the blocks, so the two can disagree.
 */
using System;

namespace Alvedor.Api.Service.Dto.Odv
{
    public class DtoArbeitszeit
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }

        /// <summary>
        /// First Monday block; a null Von or Bis leaves that block unset, and blocks 2 and 3 follow
        /// the same pattern.
        /// </summary>
        public TimeSpan? MonVon1 { get; set; }

        public TimeSpan? MonBis1 { get; set; }

        public TimeSpan? MonVon2 { get; set; }

        public TimeSpan? MonBis2 { get; set; }

        public TimeSpan? MonVon3 { get; set; }

        public TimeSpan? MonBis3 { get; set; }

        /// <summary>
        /// Plain decimal, so an unset day reads as 0 rather than null, unlike the TimeSpan fields.
        /// </summary>
        public decimal MonArbzt { get; set; }


        /// <summary>
        /// Tuesday under the prefix Die; every later day repeats this seven-field Monday layout.
        /// </summary>
        public TimeSpan? DieVon1 { get; set; }

        public TimeSpan? DieBis1 { get; set; }

        public TimeSpan? DieVon2 { get; set; }

        public TimeSpan? DieBis2 { get; set; }

        public TimeSpan? DieVon3 { get; set; }

        public TimeSpan? DieBis3 { get; set; }

        public decimal DieArbzt { get; set; }


        public TimeSpan? MitVon1 { get; set; }

        public TimeSpan? MitBis1 { get; set; }

        public TimeSpan? MitVon2 { get; set; }

        public TimeSpan? MitBis2 { get; set; }

        public TimeSpan? MitVon3 { get; set; }

        public TimeSpan? MitBis3 { get; set; }

        public decimal MitArbzt { get; set; }


        public TimeSpan? DonVon1 { get; set; }

        public TimeSpan? DonBis1 { get; set; }

        public TimeSpan? DonVon2 { get; set; }

        public TimeSpan? DonBis2 { get; set; }

        public TimeSpan? DonVon3 { get; set; }

        public TimeSpan? DonBis3 { get; set; }

        public decimal DonArbzt { get; set; }


        public TimeSpan? FreVon1 { get; set; }

        public TimeSpan? FreBis1 { get; set; }

        public TimeSpan? FreVon2 { get; set; }

        public TimeSpan? FreBis2 { get; set; }

        public TimeSpan? FreVon3 { get; set; }

        public TimeSpan? FreBis3 { get; set; }

        public decimal FreArbzt { get; set; }


        public TimeSpan? SamVon1 { get; set; }

        public TimeSpan? SamBis1 { get; set; }

        public TimeSpan? SamVon2 { get; set; }

        public TimeSpan? SamBis2 { get; set; }

        public TimeSpan? SamVon3 { get; set; }

        public TimeSpan? SamBis3 { get; set; }

        public decimal SamArbzt { get; set; }


        public TimeSpan? SonVon1 { get; set; }

        public TimeSpan? SonBis1 { get; set; }

        public TimeSpan? SonVon2 { get; set; }

        public TimeSpan? SonBis2 { get; set; }

        public TimeSpan? SonVon3 { get; set; }

        public TimeSpan? SonBis3 { get; set; }

        /// <summary>
        /// Sunday total, the last of seven; a weekly sum has to read every Arbzt value, Mon through
        /// Son.
        /// </summary>
        public decimal SonArbzt { get; set; }
    }
}
