/*
 * Models a contact person belonging to an address. It carries its own id, which
 * AdrKontakte.AnsprechpartnerId refers to, and it inherits the Adresse navigation from
 * AdressVerknueft.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrAnsprechpartner : AdressVerknueft
    {
        /// <summary>
        /// The constructor creates the Kontakte set so it is never null on a new instance, matching
        /// how AdrAdressen sets up its collections.
        /// </summary>
        public AdrAnsprechpartner() : base()
        {
            Kontakte = new HashSet<AdrKontakte>();
        }

        public long AnsprechpartnerId { get; set; }
        public string? AdrNrGes { get; set; }
        public int? AnredeId { get; set; }
        public AdrAnreden? Anrede { get; set; }
        public string? Nachname { get; set; }
        public string? Vorname { get; set; }
        public string? Zusatz { get; set; }
        public string? Bemerkung { get; set; }
        /// <summary>
        /// The photo is held as raw bytes.
        /// </summary>
        public byte[]? Foto { get; set; }
        public DateTime? Geburtstag { get; set; }
        public string? BenutzerFeld1 { get; set; }
        public string? BenutzerFeld2 { get; set; }
        public string? BenutzerFeld3 { get; set; }
        public string? BenutzerFeld4 { get; set; }
        public string? BenutzerFeld5 { get; set; }
        public ICollection<AdrKontakte> Kontakte { get; set; } 
    }
}
