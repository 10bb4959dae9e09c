/*
 * Maps each short filter-type code for address searches to the index field names it searches, so
 * one code can stand for several fields.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.ElasticSearch.Library.Model.Enums
{
	public static class AdressenFilterType
	{
		public const string Adresskuerzel = "adr";
		public const string AdresskuerzelGesamt = "adrges";
		public const string AbteilungsNr = "abt";
		public const string Name = "name";
		public const string Postleitzahl = "plz";
		public const string Ort = "ort";

		/// <summary>
		/// Matching is exact and case-sensitive against the constants. For example, "name" yields
		/// name, vorname and zusatz, and "adrges" yields only the adrnrges.keyword subfield. An
		/// unknown or null code falls to the discard arm and throws ArgumentException.
		/// </summary>
		internal static IEnumerable<string> GetFeldnamen(string filterTyp)
        {
            return filterTyp switch
            {
                Adresskuerzel => new[] { "adrnrges" },
                AdresskuerzelGesamt => new[] { "adrnrges.keyword" },
                AbteilungsNr => new[] { "abteilungsnr" },
                Name => new[] { "name", "vorname", "zusatz" },
                Postleitzahl => new[] { "plz" },
                Ort => new[] { "ort", "ortpstf" },
                _ => throw new ArgumentException("Der angegebene AdressenFilterTyp existiert nicht."),
            };
        }
	}
}
