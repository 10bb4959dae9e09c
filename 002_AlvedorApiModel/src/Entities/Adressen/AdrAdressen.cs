/*
 * Models one address record with its scalar columns and its navigation references. Most related
 * rows appear twice: as a nullable id and as a navigation property of the matching entity type.
 * Contact persons, preferred dates, activities and contacts are held in collections that the
 * constructor creates, so a new instance never starts with null collections.
 */
using System;
using System.Collections.Generic;
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrAdressen
    {
        /// <summary>
        /// The collections start as HashSet instances, so the same entity object cannot be added
        /// twice, and callers can add to them at once without a null check.
        /// </summary>
        public AdrAdressen()
        {
            Ansprechpartner = new HashSet<AdrAnsprechpartner>();
            Wunschtermine = new HashSet<AdrWunschtermin>();
            Aktivitaeten = new HashSet<WflowAktivitaetenAdresse>();
            Kontakte = new HashSet<AdrKontakte>();
        }

        /// <summary>
        /// AdrNrGes is the same string column that the linked entities (contact persons, contacts,
        /// preferred dates, discounts, special prices, distribution links) carry as their own
        /// AdrNrGes.
        /// </summary>
        public string? AdrNrGes { get; set; }
        public string? AdrNrA { get; set; }
        public short? AdrNrN { get; set; }
        public Adressart? Adressart { get; set; }

        public int? AnredeId { get; set; }
        public AdrAnreden? Anrede { get; set; }

        public string? Name { get; set; }
        public string? Vorname { get; set; }
        public string? Zusatz { get; set; }

        public string? Strasse { get; set; }
        public string? StrassePstf { get; set; }

        public int? OrtId { get; set; }
        public AdrOrte? Ort { get; set; }

        /// <summary>
        /// Two separate selection slots both point at AdrSelekts. Each has its own id and
        /// navigation, so they can refer to different rows.
        /// </summary>
        public int? Selekt1Id { get; set; }
        public AdrSelekts? Selekt1 { get; set; }

        public int? Selekt2Id { get; set; }
        public AdrSelekts? Selekt2 { get; set; }

        /// <summary>
        /// OrtPstf is a second AdrOrte reference, paired with StrassePstf, and is kept apart from
        /// the main Ort and Strasse.
        /// </summary>
        public int? OrtPstfId { get; set; }
        public AdrOrte? OrtPstf { get; set; }

        public Sperrvermerk? Sperrvermerk { get; set; }
        public string? SperrvermerkText { get; set; }

        public string? Hinweis { get; set; }

        public int? BriefanredeId { get; set; }
        public AdrBriefAnreden? Briefanrede { get; set; }

        public long? DebitKreditNr { get; set; }
        public bool MahnSperre { get; set; }
        public bool MwStPflicht { get; set; }
        public string? Waehrung { get; set; }

        /// <summary>
        /// The department is stored by number but navigates to an ErlGrp entity, not to a dedicated
        /// department type.
        /// </summary>
        public int? AbteilungsNr { get; set; }
        public ErlGrp? Abteilung { get; set; }
        public string? Kostenstelle { get; set; }
        public short? SonderFaktor { get; set; }
        public float? GenerellerNachlass { get; set; }
        public short? ZahlungsKondition { get; set; }

        public string? UserErfasst { get; set; }
        public DateTime? DatumErfasst { get; set; }
        public string? UserAenderung { get; set; }
        public DateTime? DatumAenderung { get; set; }
        public string? UserLetzterZugriff { get; set; }
        public DateTime? DatumLetzterZugriff { get; set; }

        /// <summary>
        /// SyncDate is a string, unlike the DateTime audit fields above it.
        /// </summary>
        public string? SyncDate { get; set; }

        /// <summary>
        /// The three fixed contact slots hold single AdrKontakte references, and they are separate
        /// from the Kontakte collection further down.
        /// </summary>
        public int? Kontakt1Id { get; set; }
        public AdrKontakte? Kontakt1 { get; set; }

        public int? Kontakt2Id { get; set; }
        public AdrKontakte? Kontakt2 { get; set; }

        public int? Kontakt3Id { get; set; }
        public AdrKontakte? Kontakt3 { get; set; }

        public string? UmsatzSteuerId { get; set; }
        public string? EigeneKundenNr { get; set; }

        public decimal? KreditLimit { get; set; }

        public int? BankId { get; set; }
        public AdrBanken? Bank { get; set; }
        public string? KtoNr { get; set; }
        public string? KtoNrN { get; set; }

        public string? InfoText { get; set; }

        public string? BenutzerFeld1 { get; set; }
        public string? BenutzerFeld2 { get; set; }
        public string? BenutzerFeld3 { get; set; }
        public string? BenutzerFeld4 { get; set; }
        public string? BenutzerFeld5 { get; set; }

        public short? FibuStatus { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string? AusgenommeneKostenarten { get; set; }
        public string? IBAN { get; set; }
        public string? Rechnungsmailadresse { get; set; }


        /// <summary>
        /// Navigation collections are declared non-nullable and are filled by the constructor.
        /// </summary>
        public ICollection<AdrAnsprechpartner> Ansprechpartner { get; set; } 
        public ICollection<AdrWunschtermin> Wunschtermine { get; set; }
        public ICollection<WflowAktivitaetenAdresse> Aktivitaeten { get; set; }
        public ICollection<AdrKontakte> Kontakte { get; set; }
    }
}
