namespace Alvedor.Api.Service.Enums.Vorgangssuche
{




/// <summary>
/// Short keys that identify search filters. The Wartungswesen Spezialsuche FilterType reuses "vnr"
/// for a different field, so keys are unique only within each class.
/// </summary>
public static class FilterType {

		/// <summary>
		/// Projekt.AbteilNr
		/// Regie.AbteilNr
		/// Wartungsanlage.AbteilNr
		/// WartungsAuftrag.AbteilNr
		/// AdrAuskunft.AbteilNr
		/// Aktivitaeten.AbteilNr [N]
		/// Archiv.AbteilNr [N]
		/// </summary>
		public const string Abteilung = "abt";

		public const string Sachbearbeiter = "sb";

		public const string Vorgangsnummer = "vnr";

		/// <summary>
		/// The Gesamt keys append "ges" to their base key, so "vnr" becomes "vnrges".
		/// </summary>
		public const string VorgangsnummerGesamt = "vnrges";

		public const string Projektnummer = "pnr";

		/// <summary>
		/// Regie.RegieNr
		/// </summary>
		public const string RegieNr = "rnr";

		public const string Wartungsanlage = "wnr";

		public const string Wartungsauftragsnr = "wanr";

		public const string Bestellnummer = "bnr";

		public const string Adresskuerzel = "adr";

		/// <summary>
		/// Follows the same pattern as vnrges: the address key "adr" plus "ges".
		/// </summary>
		public const string AdresskuerzelGesamt = "adrges";

		public const string AktivitaetenId = "aid";

		public const string Rechnungsnummer = "rechnr";

		public const string Angebotsnummer = "angnr";

		/// <summary>
		/// Projekt.BetreffCode1
		/// Projekt.BetreffCode2
		/// Regie.Bemerkung1 - Regie.Bemerkung10
		/// Wartungsanlage.Bezeichnung1
		/// WartungsAuftrag.Bezeichnung1
		/// Aktivitaeten.Betreff
		/// Archiv.Betreff
		/// Rechnung.Betreff,
		/// Rechnung.VorlAbrTxt
		/// Mahnung.Bemerkung
		/// Angebot.Betreff
		/// </summary>
		public const string Betreff = "betr";
		 
		/// <summary>
		/// Aktivitaeten.Kategorie
		/// </summary>
		public const string Kategorie = "kat";

		/// <summary>
		/// Adr_001.Name1
		/// Adr_002.Name1
		/// Adr_003.Name1
		/// Adr_004.Name1
		/// Adr_005.Name1
		/// Adr_006.Name1
		/// Adr_007.Name1
		/// Adr_008.Name1
		/// Aktivitaeten.RefKontaktName
		/// Archiv.RefKontaktName
		/// Archiv.OfficeSender
		/// Eingangsrechnungen.Name1
		/// Kassenbelege.Name1
		/// Montageauftraege.Name1
		/// Nachtraege.Name1
		/// Personal.Name1
		/// </summary>
		public const string Name = "name";

		public const string Postleitzahl = "plz";

		public const string Ort = "ort";

		public const string Personalnr = "persnr";

		public const string GeraeteNr = "gernr";

		public const string InfoText = "inf";
		/// <summary>
		/// ScreenDescription.Kuerzel = "paak".
		/// </summary>
		public const string AktivitaetenArt = "art";
    }
}
