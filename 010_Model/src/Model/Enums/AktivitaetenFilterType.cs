/*
 * Maps each short filter-type code for activity searches to the index field names it searches.
 * Several codes fan out to more than one field.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.ElasticSearch.Library.Model.Enums
{
	public static class AktivitaetenFilterType
	{
		public const string Vorgangsnummer = "vnr";
		public const string VorgangsnummerGesamt = "vnrges";
		public const string Adresskuerzel = "adr";
		public const string AdresskuerzelGesamt = "adrges";
		public const string AktivitaetenId = "aid";
		public const string Betreff = "betr";
		public const string InfoText = "inf";
		public const string AktivitaetenArt = "art";

		/// <summary>
		/// The codes "adr" and "adrges" also exist for addresses but resolve differently here:
		/// "adr" adds the adressen field. Vorgangsnummer covers vorgangsnr and vorgangsnr2, and its
		/// Gesamt variant covers the .keyword subfields of both. Unknown or null codes throw
		/// ArgumentException.
		/// </summary>
		internal static IEnumerable<string> GetFeldnamen(string filterTyp)
        {
            return filterTyp switch
            {
                Vorgangsnummer => new[] { "vorgangsnr", "vorgangsnr2" },
                VorgangsnummerGesamt => new[] { "vorgangsnr.keyword", "vorgangsnr2.keyword" },
                Adresskuerzel => new[] { "adrnrges", "adressen" },
                AdresskuerzelGesamt => new[] { "adrnrges.keyword" },
                AktivitaetenId => new[] { "aktivitaetenid.keyword" },
                Betreff => new[] { "betreff" },
                InfoText => new[] { "infoeintraege" },
                AktivitaetenArt => new[] { "art" },
                _ => throw new ArgumentException("Der angegebene AktivitaetenFilterTyp existiert nicht."),
            };
        }
	}
}
