/*
 * Holds a maintenance appointment. It carries installation, contract and frame numbers, interval
 * data, date and time, fitters, planned hours, subcontractor texts, five user fields and audit
 * data.
 */
using System;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.Wartungswesen
{
	public class DtoTermin
	{
		public int Id { get; set; }

		public string AnlagenNummer { get; set; }

		public int? VertragsNummer { get; set; }

		public int? RahmenAnlagenNummer { get; set; }

		/// <summary>
		/// A nullable int here, while the Termin property holds an object of the type with the same
		/// name.
		/// </summary>
		public int? MontStrgTermine { get; set; }

		public int? MonatKw { get; set; }

		public int? WartungsJahr { get; set; }

		public int? Interval { get; set; }

		/// <summary>
		/// Nullable like Interval, so an appointment can carry no interval at all.
		/// </summary>
		public IntervallArt? IntervallArt { get; set; }

		public string Infotext { get; set; }

		public DateTime TerminDatum { get; set; }

		public DateTime TerminUhrzeit { get; set; }

		public string Monteur { get; set; }

		public bool DruckeVertrPausch { get; set; }

		public string Selekt { get; set; }

		public int? Ebene { get; set; }

		public DateTime ErfasstDatum { get; set; }

		public string ErfasstUser { get; set; }

		public DateTime? GeaendertDatum { get; set; }

		public string GeaendertUser { get; set; }

		public string Benutzerfeld1 { get; set; }

		public string Benutzerfeld2 { get; set; }

		public string Benutzerfeld3 { get; set; }

		public string Benutzerfeld4 { get; set; }

		public string Benutzerfeld5 { get; set; }

		public string Kategorie { get; set; }

		public string HauptMonteur { get; set; }

		/// <summary>
		/// Not nullable, so an appointment without planned hours carries 0.
		/// </summary>
		public decimal Planstunden { get; set; }

		public string Qualifikation { get; set; }

		public string NachunternehmerAdrKuerzel { get; set; }

		public string NachUnternehmerLeistungstext { get; set; }

		public string NachUnternehmerKonditionstext { get; set; }

		#region Nicht-Entity Properties

		/// <summary>
		/// Carries a linked appointment object next to the flat fields, declared in the region for
		/// non-entity properties.
		/// </summary>
		public MontStrgTermine Termin { get; set; }

		#endregion
	}
}
