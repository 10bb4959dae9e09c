/*
 * Preferred appointment days for an address. Each weekday has a nullable on/off flag and a short
 * type code. Gueltigkeit flags whether the von/bis date range applies.
 */
using System;

namespace Alvedor.Api.Model.Entities.Adressen
{
    /// <summary>
    /// The Adresse navigation comes from AdressVerknueft, in addition to the AdrNrGes string.
    /// </summary>
    public class AdrWunschtermin : AdressVerknueft
    {
        public long Id { get; set; }
        public string? AdrNrGes { get; set; }
        public bool? Montag { get; set; }
        public bool? Dienstag { get; set; }
        public bool? Mittwoch { get; set; }
        public bool? Donnerstag { get; set; }
        public bool? Freitag { get; set; }
        public bool? Samstag { get; set; }
        public bool? Sonntag { get; set; }
        /// <summary>
        /// The Art fields are plain shorts, not enums, so their values are not checked here.
        /// </summary>
        public short? MontagArt { get; set; }
        public short? DienstagArt { get; set; }
        public short? MittwochArt { get; set; }
        public short? DonnerstagArt { get; set; }
        public short? FreitagArt { get; set; }
        public short? SamstagArt { get; set; }
        public short? SonntagArt { get; set; }
        public bool? Gueltigkeit { get; set; }
        public DateTime? GueltigkeitVon { get; set; }
        public DateTime? GueltigkeitBis { get; set; }
    }
}
