/*
 * Flat transfer object for a maintenance order, carrying identifiers, texts, billing state,
 * origin, planning and subcontractor data. Non-nullable value fields such as Abteilungsnummer,
 * ErfasstDatum, Anlagenart and Herkunftsart fall back to their defaults when a client omits them:
 * zero, DateTime.MinValue, and the enums' zero values. Nullable fields stay null instead, so a
 * missing value can be told apart from zero. The three address strings each have a matching
 * nullable contact id at the end of the class. The class has no logic, so consistency between
 * these pairs is left to the code that fills it.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using System;

    using Alvedor.Api.Model.Values;
    using Alvedor.Api.Model.Values.Wartungswesen;

    public class DtoAuftrag
    {
        public string Wartungsauftragsnummer { get; set; }

        public string AnlagenNummer { get; set; }

        public string ProjBezeichnung { get; set; }

        public int Abteilungsnummer { get; set; }

        public string ExterneAuftragsnr { get; set; }

        public string Sachbearbeiter { get; set; }

        public string ZuProjNr { get; set; }

        public string Auftraggeber { get; set; }

        public string Info1 { get; set; }

        public string Info2 { get; set; }

        public string Info3 { get; set; }

        public string Kategorie { get; set; }

        public string StatusKey { get; set; }

        public string RechnungsNr { get; set; }

        /// <summary>
        /// Null while no invoice print date is recorded; paired with RechnungsNr.
        /// </summary>
        public DateTime? RechnungGedruckt { get; set; }

        public string Qualifikation { get; set; }

        /// <summary>
        /// Non-nullable, unlike GeaendertDatum, so an unset value becomes DateTime.MinValue instead
        /// of null.
        /// </summary>
        public DateTime ErfasstDatum { get; set; }

        public string ErfasstUser { get; set; }

        public DateTime? GeaendertDatum { get; set; }

        public string GeaendertUser { get; set; }

        public string RechnungsAdresse { get; set; }

        public string LieferAdresse { get; set; }

        public string KommissionsAdresse { get; set; }
            
        public Anlagenart Anlagenart { get; set; }

        /// <summary>
        /// The origin itself is optional, while its kind (Herkunftsart) always holds a value, at
        /// least the enum default.
        /// </summary>
        public Herkunft? Herkunft { get; set; }

        public HerkunftArt Herkunftsart { get; set; }

        public int? HerkunftId { get; set; }

        public string HerkunftInfos { get; set; }

        /// <summary>
        /// Decimal, so fractional hours such as 1.5 are kept exactly.
        /// </summary>
        public decimal? PlanStunden { get; set; }

        public int? EbeneId { get; set; }

        /// <summary>
        /// Five free-text slots, fewer than the twenty on the installation DTO.
        /// </summary>
        public string Benutzerfeld1 { get; set; }

        public string Benutzerfeld2 { get; set; }

        public string Benutzerfeld3 { get; set; }

        public string Benutzerfeld4 { get; set; }

        public string Benutzerfeld5 { get; set; }

        public string InfoFuerMonteur { get; set; }

        public string Detailbeschreibung { get; set; }

        public string NachUnternehmerLeistungstext { get; set; }

        /// <summary>
        /// A three-way flag: true, false or not stated.
        /// </summary>
        public bool? Nachunternehmer { get; set; }

        public int? Kondition { get; set; }

        public string Sammelrechnungsnummer { get; set; }

        public RegiePreiskennzeichen? Preiskennzeichen { get; set; } // RegiePreiskennzeichen

        public string NachunternehmerAdrKuerzel { get; set; }

        public string NachUnternehmerKonditionstext { get; set; }

        public DateTime? IntervallAusfuehrungDatum { get; set; }

        /// <summary>
        /// These three ids go with LieferAdresse, RechnungsAdresse and KommissionsAdresse above;
        /// null means no contact person is set.
        /// </summary>
        public long? LieferAdressAnsprechpartnerId { get; set; }

        public long? RechnungAdressAnsprechpartnerId { get; set; }

        public long? KommissionAdressAnsprechpartnerId { get; set; }
    }
}
