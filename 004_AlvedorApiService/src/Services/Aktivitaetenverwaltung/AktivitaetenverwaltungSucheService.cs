/*
 * Searches activities for the activity administration and counts the open and closed ones. Both
 * entry points first ask the base class, through KannSuchenAsync, whether a search may run, and
 * return an empty result if not. A search gets the matching IDs and an optional sort map from the
 * shared SucheHelper. It then loads those activities from the database context and projects them
 * to result DTOs, using a mapper configuration built per call that applies the loaded
 * activity-type rights.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Suche;
using Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung
{
	[SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Wird derzeit klassisch aus einem Resourcen loader geholt - aber auch nicht geloggt :-)")]
	[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "wird per DI bereitgestellt")]
	internal class AktivitaetenverwaltungSucheService : AktivitaetenSuchServiceBase, IAktivitaetenverwaltungSucheService
	{
		private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
		private readonly IAlvedorContext _ctx;
		private readonly IAktivitaetenRechtService _aktivitaetenRechtService;

		public AktivitaetenverwaltungSucheService(ILogger<AktivitaetenverwaltungSucheService> logger, IRechtService rechtService, IAktivitaetenSucheHelperFactoryService aktivitaetenSucheHelperFactoryService, IMapperConfigurationFactory mapperConfigurationFactory, IAlvedorContext ctx, IElasticSearchServiceFactory elasticSearchServiceFactory, IAktivitaetenRechtService aktivitaetenRechtService) : base(logger, rechtService, aktivitaetenSucheHelperFactoryService, elasticSearchServiceFactory)
		{
			_mapperConfigurationFactory = mapperConfigurationFactory;
			_ctx = ctx;
			_aktivitaetenRechtService = aktivitaetenRechtService;
		}

		public async Task<DtoAktivitaetSearchResultAnzahlen> CountAsync(DtoSucheBase suche)
		{
			Logger.LogTrace("{Method} ({@suche})", nameof(CountAsync), suche);

			// CountAsync only receives a DtoSucheBase, so it wraps the search term and filter in
			// an administration search with filter type Alle, so that no status filter narrows the
			// counts.
			var filter = new DtoAktivitaetenverwaltungSuche
			{
				Suchbegriff = suche.Suchbegriff,
				Filter = suche.Filter,
				Filtertyp = Enums.Aktivitaeten.AktivitaetenverwaltungSucheStatusFiltertyp.Alle
			};

			if (!await KannSuchenAsync(filter))
			{
				return new DtoAktivitaetSearchResultAnzahlen();
			}

			// The helper returns the open count first and the closed count second; they map to
			// Offen and Erledigt respectively.
			var (offeneAktivitaeten, geschlosseneAktivitaeten) = await SucheHelper.CountAktivitaetenAsync(FilterTypes, filter);

			return new DtoAktivitaetSearchResultAnzahlen()
			{
				Erledigt = geschlosseneAktivitaeten,
				Offen = offeneAktivitaeten
			};
		}

		public async Task<IEnumerable<DtoAktivitaetSearchResult>> SearchAsync(DtoAktivitaetenverwaltungSuche suche)
		{
			Logger.LogTrace("{Method} ({@suche})", nameof(SearchAsync), suche);

			if (!await KannSuchenAsync(suche))
			{
				return [];
			}

			var (aktivitaetIds, sortingDictionary) = await SucheHelper.GetAktivitaetenIdsForSearchAsync(FilterTypes, suche);
			// The rights are loaded before the mapper configuration is built, because the art
			// mapping captures them through MapAktivitaetArtRecht.
			var rechtLevels = await _aktivitaetenRechtService.LoadAllAktivitaetenArtRechteAsync();

			// The configuration is created on every call, since it depends on the rights loaded
			// just above.
			var aktivitaetZuordnungtMapperConfig = _mapperConfigurationFactory.Create(cfg =>
			{
				cfg.CreateMap<WflowAktivitaeten, DtoAktivitaetSearchResult>();
				cfg.CreateMap<WflowArten, DtoArtBase>().MapAktivitaetArtRecht(rechtLevels);
				cfg.CreateMap<MontStrgTermine, DtoTerminBase>();
			});

			// EF Core turns Contains on the ID list into an IN filter, so only the found
			// activities are loaded, and ProjectTo selects only the columns the DTO mappings need.
			var aktivitaetenQuery = _ctx.WflowAktivitaeten
				.Where(a => aktivitaetIds.Contains(a.AktivitaetenId))
				.ProjectTo<DtoAktivitaetSearchResult>(aktivitaetZuordnungtMapperConfig);

			var aktivitaeten = await aktivitaetenQuery.ToListAsync();

			// The database returns rows in no guaranteed order, so the order is set here. With a
			// sort map, activities are ordered by their mapped value, descending, so values 3, 1,
			// 2 come out as 3, 2, 1. Without a map, they are ordered by descending ID.
			return sortingDictionary is not null
				? aktivitaeten.OrderByDescending(a => sortingDictionary[a.AktivitaetenId])
				: aktivitaeten.OrderByDescending(a => a.AktivitaetenId);
		}
	}
}
