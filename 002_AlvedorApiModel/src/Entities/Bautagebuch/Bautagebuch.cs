/*
 * Plain data class for a construction-diary entry, keyed by a long Id. It has no navigation
 * properties, so its working-time rows are not reachable from here.
 */
using System;

namespace Alvedor.Api.Model.Entities.Bautagebuch
{
    public class Bautagebuch
    {
        public long Id { get; set; }
        public string Betreff { get; set; }
        public DateTime? DateCreated { get; set; }
        public string VorgangsNr { get; set; }
        public string ExtAuftragsNr { get; set; }
        public string UserCreated { get; set; }
        public string UserChecked { get; set; }
        public DateTime? DateChecked { get; set; }
        /// <summary>
        /// Nullable, so a row may hold true, false or no value at all.
        /// </summary>
        public bool? Freigegeben { get; set; }
        public string Taetigkeit { get; set; }
        public string Bemerkung { get; set; }
        public string RegieBerichtNr { get; set; }
        public string Ort { get; set; }
        public string Info { get; set; }
        
    }
}
