/*
 * Describes a device: its data, twenty user fields, its articles, and its room assignment by level
 * and group. The constructor fills Artikel with an empty set. It also gives Ebene and Gruppe
 * objects whose Id is -1, so neither starts as null. Only the level type implements
 * IMinusOneToNull, which maps its long Id onto the int Id.
 */
using System;
using System.Collections.Generic;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Serialization;

namespace Alvedor.Api.Service.Dto.Wartungswesen
{
	public class DtoGeraete
	{
		/// <summary>
		/// After construction, Ebene and Gruppe are never null; both start with Id -1 rather than
		/// as null references.
		/// </summary>
		public DtoGeraete()
		{
			Artikel = new HashSet<DtoGeraeteArtikel>();
			Ebene = new DtoGeraeteEbenen { Id = -1 };
			Gruppe = new DtoGeraeteGruppen { Id = -1 };
		}

		public int GeraeteId { get; set; }

		public string AnlagenNummer { get; set; }

		public string Bauteil { get; set; }

		public string Hersteller { get; set; }

		public string Typ { get; set; }

		public string Leistung { get; set; }

		public string Baujahr { get; set; }

		public string Seriennummer { get; set; }

		public string Wartungsminuten { get; set; }

		public int? Raumzuordnung { get; set; }

		public string HerkunftPoskey { get; set; }

		public bool Drucken { get; set; }

		public string FuehrungsArtikel { get; set; }

		public string Info { get; set; }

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

		public ICollection<DtoGeraeteArtikel> Artikel { get; set; }

		/// <summary>
		/// Set separately from the Ebene object, and nothing here keeps EbeneId and Ebene.Id in
		/// step; the same holds for GruppeId and Gruppe.
		/// </summary>
		public int? EbeneId { get; set; }

		public int? GruppeId { get; set; }

		public DtoGeraeteEbenen Ebene { get; set; }

		public DtoGeraeteGruppen Gruppe { get; set; }

		public DateTime ErfasstDatum { get; set; }

		public string ErfasstUser { get; set; }

		public DateTime? GeaendertDatum { get; set; }

		public string GeaendertUser { get; set; }
	}

	#region Artikel

	public class DtoGeraeteArtikel
	{
		public int Id { get; set; }

		public int GeraeteId { get; set; }

		public GeraeteArtikelart Artikelart { get; set; }

		public string Artikelnummer { get; set; }

		public string Kurztext1 { get; set; }

		public string Kurztext2 { get; set; }

		public string Mengeneinheit { get; set; }

		public decimal Menge { get; set; }
	}

	#endregion

	#region Raumzuordnung (Ebene/Gruppe)

	public class DtoGeraeteEbenen : IMinusOneToNull
	{
		/// <summary>
		/// Defaults to -1, so a level created anywhere starts with the same Id as the one the
		/// DtoGeraete constructor sets.
		/// </summary>
		public int Id { get; set; } = -1;

		public string AnlagenNummer { get; set; }

		public string Bezeichnung { get; set; }

		/// <summary>
		/// This explicit implementation is seen only through IMinusOneToNull, where Id is a long.
		/// The setter casts to int, so in an unchecked context a value outside the int range wraps.
		/// </summary>
		long IMinusOneToNull.Id
		{
			get => Id; set => Id = (int)value;
		}
	}

	/// <summary>
	/// Unlike the level type, Id has no -1 default here and the class does not implement
	/// IMinusOneToNull, so the -1 comes only from the DtoGeraete constructor.
	/// </summary>
	public class DtoGeraeteGruppen
	{
		public int Id { get; set; }

		public int? EbeneId { get; set; }

		public string AnlagenNummer { get; set; }

		public string Bezeichnung { get; set; }
	}

	#endregion
}
