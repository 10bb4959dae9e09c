/*
 * Holds the fields common to a device and a device template: technical data, a print flag, a
 * quantity, fifty free-text user fields and audit stamps. DtoGeraet and DtoGeraetMaske both derive
 * from it, so a field added here appears on both. It is a plain class with auto-properties and no
 * checks.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using System;

    public class DtoGeraetBase
    {
        public string Bauteil { get; set; }

        public string Hersteller { get; set; }

        public string Typ { get; set; }

        public string Leistung { get; set; }

        /// <summary>
        /// Nullable, so an unknown year stays null instead of 0.
        /// </summary>
        public int? Baujahr { get; set; }

        public string Seriennummer { get; set; }

        /// <summary>
        /// Stored as text, so the minutes are not checked to be numeric.
        /// </summary>
        public string Wartungsminuten { get; set; }

        /// <summary>
        /// Nullable int; null means no room assignment is set.
        /// </summary>
        public int? Raumzuordnung { get; set; }

        public string HerkunftPoskey { get; set; }

        /// <summary>
        /// A plain bool, false unless set.
        /// </summary>
        public bool Drucken { get; set; }

        public string FuehrungsArtikel { get; set; }

        public string Info { get; set; }

        /// <summary>
        /// An int count that defaults to 0, unlike the decimal quantity on articles.
        /// </summary>
        public int Menge { get; set; }

        /// <summary>
        /// Fifty free-text slots, numbered 1 to 50. DtoBenutzerfeldEinstellung.Index can describe
        /// them, but nothing here links the two.
        /// </summary>
        public string Benutzer1 { get; set; }

        public string Benutzer2 { get; set; }

        public string Benutzer3 { get; set; }

        public string Benutzer4 { get; set; }

        public string Benutzer5 { get; set; }

        public string Benutzer6 { get; set; }

        public string Benutzer7 { get; set; }

        public string Benutzer8 { get; set; }

        public string Benutzer9 { get; set; }

        public string Benutzer10 { get; set; }

        public string Benutzer11 { get; set; }

        public string Benutzer12 { get; set; }

        public string Benutzer13 { get; set; }

        public string Benutzer14 { get; set; }

        public string Benutzer15 { get; set; }

        public string Benutzer16 { get; set; }

        public string Benutzer17 { get; set; }

        public string Benutzer18 { get; set; }

        public string Benutzer19 { get; set; }

        public string Benutzer20 { get; set; }

        public string Benutzer21 { get; set; }

        public string Benutzer22 { get; set; }

        public string Benutzer23 { get; set; }

        public string Benutzer24 { get; set; }

        public string Benutzer25 { get; set; }

        public string Benutzer26 { get; set; }

        public string Benutzer27 { get; set; }

        public string Benutzer28 { get; set; }

        public string Benutzer29 { get; set; }

        public string Benutzer30 { get; set; }

        public string Benutzer31 { get; set; }

        public string Benutzer32 { get; set; }

        public string Benutzer33 { get; set; }

        public string Benutzer34 { get; set; }

        public string Benutzer35 { get; set; }

        public string Benutzer36 { get; set; }

        public string Benutzer37 { get; set; }

        public string Benutzer38 { get; set; }

        public string Benutzer39 { get; set; }

        public string Benutzer40 { get; set; }

        public string Benutzer41 { get; set; }

        public string Benutzer42 { get; set; }

        public string Benutzer43 { get; set; }

        public string Benutzer44 { get; set; }

        public string Benutzer45 { get; set; }

        public string Benutzer46 { get; set; }

        public string Benutzer47 { get; set; }

        public string Benutzer48 { get; set; }

        public string Benutzer49 { get; set; }

        public string Benutzer50 { get; set; }

        /// <summary>
        /// Non-nullable, so an omitted value becomes DateTime.MinValue. GeaendertDatum stays null
        /// instead.
        /// </summary>
        public DateTime ErfasstDatum { get; set; }

        public string ErfasstUser { get; set; }

        public DateTime? GeaendertDatum { get; set; }

        public string GeaendertUser { get; set; }
    }
}
