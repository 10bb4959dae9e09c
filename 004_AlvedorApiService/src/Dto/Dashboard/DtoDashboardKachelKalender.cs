/*
 * Describes one appointment for a dashboard calendar tile, flattening the subject, type, process
 * number and the contact's name and address into plain fields.
 */
using System;

namespace Alvedor.Api.Service.Dto.Dashboard
{
    public class DtoDashboardKachelKalender
    {
        public string Betreff { get; set; }
        public int TerminArtId { get; set; }
        public string VorgangNr { get; set; }
        public string AdrNrGes { get; set; }
        public string Vorname { get; set; }
        public string Name { get; set; }
        public string Strasse { get; set; }
        public string Plz { get; set; }
        public string Ort { get; set; }
        /// <summary>
        /// Von and Bis are non-nullable DateTime values, and nothing here checks that Bis is not
        /// before Von.
        /// </summary>
        public DateTime Von { get; set; }
        public DateTime Bis { get; set; }
    }
}
