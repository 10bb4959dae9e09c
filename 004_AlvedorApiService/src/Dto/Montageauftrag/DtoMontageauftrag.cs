/*
 * Carries one Montageauftrag between the API and its callers as plain settable properties, with no
 * logic beyond defaults. Anlagenart starts as Wartungsanlage and Druckumfang as Alle. The
 * constructor gives DruckumfangPosKeys an empty list, so callers can add keys without a null
 * check. Delivery and billing data appear twice: as address abbreviations with contact ids, and as
 * loose name and street fields. Nothing in the class keeps the two forms in step.
 */
using System;
using System.Collections.Generic;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Enums.Montageauftrag;

namespace Alvedor.Api.Service.Dto.Montageauftrag
{
    public class DtoMontageauftrag
    {
        /// <summary>
        /// These two initializers hold whenever a caller or a deserializer leaves the value unset.
        /// </summary>
        public Anlagenart Anlagenart { get; set; } = Anlagenart.Wartungsanlage;

        public Druckumfang Druckumfang { get; set; } = Druckumfang.Alle;

        public DtoMontageauftrag()
        {
            // The list only starts empty; the public setter can still replace it with null.
            DruckumfangPosKeys = new List<string>();
        }

        public int? Id { get; set; }

        public string Auftragsnr { get; set; }

        public string Vorgangsnr { get; set; }

        public Vorgangsart Vorgangsart { get; set; }

        public string WartungsanlagenNr { get; set; }

        public string Betreff { get; set; }

        public string Bemerkung { get; set; }

        /// <summary>
        /// Stored next to AuftrGeber; neither value is derived from the other here.
        /// </summary>
        public DtoAdresse AuftraggeberAdresse { get; set; }

        public string AuftrGeber { get; set; }

        public string RegieZuProjekt { get; set; }

        public DateTime? TerminVon { get; set; }

        public DateTime? TerminBis { get; set; }

        public Status Status { get; set; }

        public int? Abteilungsnummer { get; set; }

        public string KategorieId { get; set; }

        public Auftragsart Art { get; set; }

        public decimal? Planstunden { get; set; }

        public string Qualifikation { get; set; }

        public string RechnungAdressKuerzel { get; set; }

        public string LieferAdressKuerzel { get; set; }

        public int? TerminId { get; set; }

        public long? LieferAdressAnsprechpartnerId { get; set; }

        public long? RechnungAdressAnsprechpartnerId { get; set; }

        public string NachunternehmerAdrKuerzel { get; set; }

        public string NachUnternehmerLeistungstext { get; set; }

        public string NachUnternehmerKonditionstext { get; set; }

        /// <summary>
        /// Projekt: Hauptmonteur
        /// Hauptmonteur (registerkarte Angebot)
        /// </summary>
        public int? Hauptmonteur { get; set; }

        //Lieferadresse
        public string Name { get; set; }

        public string Vorname { get; set; }

        public string Zusatz { get; set; }

        public string Strasse { get; set; }

        public string PLZ { get; set; }

        public string Ort { get; set; }

        public string Kontakt1 { get; set; }

        public string Kontakt2 { get; set; }

        public string Kontakt3 { get; set; }

        //Rechnungsadresse
        public string RechName { get; set; }

        public string RechVorname { get; set; }

        public string RechZusatz { get; set; }

        public string RechStrasse { get; set; }

        public string RechPLZ { get; set; }

        public string RechOrt { get; set; }

        /// <summary>
        /// Read together with Druckumfang; this class never filters or checks the keys itself.
        /// </summary>
        public IList<string> DruckumfangPosKeys { get; set; }

        public string InfoFuerMonteur { get; set; }
    }
}
