/*
 * Defines the address shapes exchanged as JSON. A base address carries name, street, Sperrvermerk
 * and place, and derived shapes add the main contacts, full details, a role, geocoding results, or
 * the complete contact and contact-person lists. DtoAdresseNeuanlage stands outside this hierarchy
 * and repeats the detail fields for creating an address. Nested lookup objects such as place,
 * salutation, bank and Selekt values start as fresh instances. Newtonsoft passes them through
 * MinusOneToNullJsonConverter when it reads or writes them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Enums.GeoLocation;
using Alvedor.Api.Service.Serialization;
using Alvedor.Api.Service.Extensions;

namespace Alvedor.Api.Service.Dto.Adressen
{
    /// <summary>
    /// Base shape shared by the main-contact, detail, geolocation and complete variants. Every
    /// property has a public setter, so JSON readers and mappers fill it directly.
    /// </summary>
    public class DtoAdresse
    {
        public string AdrNrGes { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Vorname (hp_Vorname). Natuerliche Person
        /// </summary>
        public string Vorname { get; set; }
        /// <summary>
        /// Titel (hp_Titel), Nachname oder Firmenzusatz
        /// </summary>
        public string Zusatz { get; set; }
        public string Strasse { get; set; }
        public string StrassePstf { get; set; }

        /// <summary>
        /// Nullable, so an address without this number is written as null rather than 0.
        /// </summary>
        public long? DebitKreditNr { get; set; }
        public Sperrvermerk Sperrvermerk { get; set; }
        public string SperrvermerkText { get; set; }

        /// <summary>
        /// Excluded from Newtonsoft JSON in both directions, so only server code sets and reads it
        /// and a client cannot supply it.
        /// </summary>
        [JsonIgnore]
        public short? ZahlungsKondition { get; set; }

        /// <summary>
        /// Initialised to a new instance so server code can assign its members without a null
        /// check. The attribute makes MinusOneToNullJsonConverter handle this value whenever
        /// Newtonsoft reads or writes it.
        /// </summary>
        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoOrt>))]
        public DtoOrt Ort { get; set; } = new();
    }

    /// <summary>
    /// Adds the three main contacts, and DtoAdresseGeolocation builds on this class.
    /// DtoAdresseDetails does not inherit these properties; it declares its own copies.
    /// </summary>
    public class DtoAdresseHauptkontakte : DtoAdresse
    {
        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoKontakt>))]
        public DtoKontakt Hauptkontakt1 { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoKontakt>))]
        public DtoKontakt Hauptkontakt2 { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoKontakt>))]
        public DtoKontakt Hauptkontakt3 { get; set; } = new();
    }

    /// <summary>
    /// Full single-address view. It derives from DtoAdresse, not from DtoAdresseHauptkontakte, so
    /// it repeats Hauptkontakt1–3 itself, and a change to those properties has to be made in both
    /// classes.
    /// </summary>
    public class DtoAdresseDetails : DtoAdresse
    {
        public Adressart Adressart { get; set; }
        public string UstId { get; set; }
        public string EigeneKundenNr { get; set; }

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoAnrede>))]
        public DtoAnrede Anrede { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoOrt>))]
        public DtoOrt OrtPstf { get; set; } = new();
        /// <summary>
        /// Unlike the other nested objects, Abteilung has no initialiser and no converter, so it
        /// stays null until set.
        /// </summary>
        public DtoAbteilung Abteilung { get; set; }
        public string Hinweis { get; set; }
        public string Iban { get; set; }
        public string Kostenstelle { get; set; }

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoKontakt>))]
        public DtoKontakt Hauptkontakt1 { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoKontakt>))]
        public DtoKontakt Hauptkontakt2 { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoKontakt>))]
        public DtoKontakt Hauptkontakt3 { get; set; } = new();

        public decimal? KreditLimit { get; set; }

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoBriefanrede>))]
        public DtoBriefanrede Briefanrede { get; set; } = new();

        /// <summary>
        /// Plain bools, so an absent JSON value leaves them false.
        /// </summary>
        public bool MahnSperre { get; set; }
        public bool MwStPflicht { get; set; }

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoSelekt>))]
        public DtoSelekt Selekt1 { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoSelekt>))]
        public DtoSelekt Selekt2 { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoBank>))]
        public DtoBank Bank { get; set; } = new();

        public string BenutzerFeld1 { get; set; }
        public string BenutzerFeld2 { get; set; }
        public string BenutzerFeld3 { get; set; }
        public string BenutzerFeld4 { get; set; }
        public string BenutzerFeld5 { get; set; }
        public string Rechnungsmailadresse { get; set; }
    }

    /// <summary>
    /// Detail view plus a role string; nothing else is added.
    /// </summary>
    public class DtoAdresseDetailsRolle : DtoAdresseDetails
    {
        public string Rolle { get; set; }
    }

    public class DtoAdresseGeolocation : DtoAdresseHauptkontakte
    {
        /// <summary>
        /// Non-nullable doubles, so an unset position reads 0, 0 and cannot be told apart from that
        /// point by these two fields alone.
        /// </summary>
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public GeoCodingStatusCodes GeoCodingStatusCodes { get; set; }
    }

    /// <summary>
    /// Detail view plus the address's direct contacts and its further contact persons. Both lists
    /// start empty rather than null.
    /// </summary>
    public class DtoAdresseKomplett : DtoAdresseDetails
    {
        /// <value>
        /// jeder Kontakt ist entweder mit einem Ansprechpartner verlinkt oder ohne Ansprechpartner
        /// => diese Kontakte stehen direkt verlinkt zur Adresse
        /// </value>        
        public IEnumerable<DtoKontakt> Kontakte { get; set; } = Array.Empty<DtoKontakt>();

        /// <summary>
        /// Kontakte zu weiteren Ansprechpartnern (alle außer Hauptansprechpartner, da dieser von den hp-Feldern der Adresse abgedeckt wird)
        /// Ansprechpartner des Hauptansprechpartners haben meist auch keinen Kontakt
        /// </summary>
        public IEnumerable<DtoAnsprechpartner> Ansprechpartner { get; set; } = Array.Empty<DtoAnsprechpartner>();
    }


    /// <summary>
    /// Creation payload that derives from nothing, so fields added to DtoAdresseDetails are not
    /// picked up here automatically. It has no AdrNrGes and no main contacts, and
    /// AdressKuerzelAlphaTeil appears only in this class.
    /// </summary>
    public class DtoAdresseNeuanlage
    {
        public string AdressKuerzelAlphaTeil { get; set; }
        public Adressart Adressart { get; set; }
        public string Name { get; set; }
        public string Vorname { get; set; }
        public string Zusatz { get; set; }
        public string Strasse { get; set; }
        public string StrassePstf { get; set; }

        public long? DebitKreditNr { get; set; }
        public Sperrvermerk Sperrvermerk { get; set; }
        public string SperrvermerkText { get; set; }

        public string UstId { get; set; }
        public string EigeneKundenNr { get; set; }
        public DtoAbteilung Abteilung { get; set; }
        public string Hinweis { get; set; }
        public string Iban { get; set; }
        public string Kostenstelle { get; set; }

        public decimal? KreditLimit { get; set; }

        public bool MahnSperre { get; set; }
        public bool MwStPflicht { get; set; }

        public string BenutzerFeld1 { get; set; }
        public string BenutzerFeld2 { get; set; }
        public string BenutzerFeld3 { get; set; }
        public string BenutzerFeld4 { get; set; }
        public string BenutzerFeld5 { get; set; }
        public string Rechnungsmailadresse { get; set; }

        /// <summary>
        /// Same converter and fresh-instance defaults as in the read shapes, so an instance built
        /// in code has non-null nested objects.
        /// </summary>
        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoAnrede>))]
        public DtoAnrede Anrede { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoOrt>))]
        public DtoOrt Ort { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoOrt>))]
        public DtoOrt OrtPstf { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoBriefanrede>))]
        public DtoBriefanrede Briefanrede { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoSelekt>))]
        public DtoSelekt Selekt1 { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoSelekt>))]
        public DtoSelekt Selekt2 { get; set; } = new();

        [JsonConverter(typeof(MinusOneToNullJsonConverter<DtoBank>))]
        public DtoBank Bank { get; set; } = new();
    }
}
