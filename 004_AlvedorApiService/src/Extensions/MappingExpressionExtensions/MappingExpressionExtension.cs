/*
 * Configures AutoMapper maps from stored entities to DTOs for wage types, departments, categories
 * and articles. The wage-type and article helpers refine an expression the caller got from
 * CreateMap, while the department and category helpers create their own maps on the configuration.
 * Settings and flags passed in are captured by the mapping lambdas, so they are fixed once the
 * configuration is built.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Models.Artikel.Entities;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Model.Entities.Grunddaten;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
	internal static class MappingExpressionExtensions
	{
		public static IMappingExpression<LohnArten, DtoLohnart> MapLohnart(
			this IMappingExpression<LohnArten, DtoLohnart> map,
			DtoEinstellungen grunddaten)
		{
			// Selektierbar depends on VerarbMerker: Krank and Schule take their matching setting,
			// Urlaub takes BuchungAufLohnartUrlaub, and any other marker yields true. For example,
			// Urlaub with that setting false gives false.
			return map.ForMember(a => a.Id, opt => opt.MapFrom(a => a.LohnArt))
				.ForMember(a => a.Bezeichnung, opt => opt.MapFrom(a => a.Beschriftung))
				.ForMember(
					a => a.Selektierbar,
					opt =>
						opt.MapFrom(
							l =>
								l.VerarbMerker == VerarbeitungsMerker.Krank
									? grunddaten.BuchungAufLohnartKrank
									: l.VerarbMerker == VerarbeitungsMerker.Schule
										? grunddaten.BuchungAufLohnartSchule
										: l.VerarbMerker != VerarbeitungsMerker.Urlaub ||
										  grunddaten.BuchungAufLohnartUrlaub
						));
		}

		/// <summary>
		/// Member names are matched by AutoMapper's naming conventions, with no explicit overrides.
		/// </summary>
		public static void MapAbteilung(this IMapperConfigurationExpression mapper)
		{
			mapper.CreateMap<ErlGrp, DtoAbteilung>();
		}

		public static void MapKategorie(this IMapperConfigurationExpression mapper)
		{
			mapper.CreateMap<KategorienVerzeichnisStruktur, DtoKategorie>();
		}

		/// <summary>
		/// Hidden prices are mapped as 0 rather than skipped. The brutto flag gates Brutto and Vk1
		/// to Vk3, and the netto flag gates Netto and SonderEk.
		/// </summary>
		public static void MapArtikel(this IMappingExpression<ArtSatzA, DtoArtikel> mapper, bool bruttoPreiseAnzeigen, bool nettoPreiseAnzeigen)
		{
			mapper
				.ForMember(a => a.Ean, opt => opt.MapFrom(z => z.Eannr))
				.ForMember(a => a.Alternativnummer, opt => opt.MapFrom(z => z.AlternativNr))
				.ForMember(a => a.Herstellernummer, opt => opt.MapFrom(z => z.HerstNummer))
				.ForMember(a => a.Brutto, opt => opt.MapFrom(z => bruttoPreiseAnzeigen ? z.ArtSatzB.BruttoPreis : 0))
				.ForMember(a => a.Netto, opt => opt.MapFrom(z => nettoPreiseAnzeigen ? z.ArtSatzB.NettoPreis : 0))
				.ForMember(a => a.Kostenart, opt => opt.MapFrom(z => (int?)z.ArtSatzB.Kostenart))
				.ForMember(a => a.PreisPer, opt => opt.MapFrom(z => (decimal) z.ArtSatzB.Preiseinheit))
				.ForMember(a => a.Rabattgruppe, opt => opt.MapFrom(z => z.ArtSatzB.Rabattgruppe))
				.ForMember(a => a.Vk1, opt => opt.MapFrom(z =>  bruttoPreiseAnzeigen ? z.ArtSatzB.VkPreis1 : 0))
				.ForMember(a => a.Vk2, opt => opt.MapFrom(z => bruttoPreiseAnzeigen ? z.ArtSatzB.VkPreis2 : 0))
				.ForMember(a => a.Vk3, opt => opt.MapFrom(z => bruttoPreiseAnzeigen ? z.ArtSatzB.VkPreis3 : 0))
				.ForMember(a => a.SonderEk, opt => opt.MapFrom(z => nettoPreiseAnzeigen ? z.ArtSatzB.SonderPreis : 0))
				.ForMember(a => a.Arbeitszeit, opt => opt.MapFrom(z => (decimal) z.ArtSatzB.MontageZt));
		}

	}
}
