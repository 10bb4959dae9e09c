/*
 * Loads Lohnart and Taetigkeit records from the database context and returns them as DTOs, plus a
 * lookup from each Taetigkeit Id to its Kostenart. Each list load builds its own AutoMapper
 * configuration through the factory and hands it to ProjectTo, so the mapping becomes part of the
 * database query and does not run on loaded entities. Only the Lohnart load depends on other
 * state: it fetches the time-tracking settings first because its mapping needs them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services
{
    internal class LohnartService : ILohnartService
    {
        private readonly ILogger<LohnartService> _logger;
        private readonly IAlvedorContext             _ctx;
        private readonly IZeiterfassungEinstellungService _zeiterfassungEinstellungService;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

        #region Construction

        public LohnartService(
            ILogger<LohnartService> logger,
            IAlvedorContext             ctx,
            IZeiterfassungEinstellungService zeiterfassungEinstellungService,
            IMapperConfigurationFactory mapperConfigurationFactory)
        {
            _logger                         = logger;
            _ctx                            = ctx;
            _zeiterfassungEinstellungService = zeiterfassungEinstellungService;
            _mapperConfigurationFactory     = mapperConfigurationFactory;
        }

        #endregion

        #region Allgemein

        /// <inheritdoc/>
        public async Task<IEnumerable<DtoLohnart>> LoadLohnartenAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadLohnartenAsync));

            // The settings must be loaded before the mapper configuration is created, because
            // MapLohnart receives einstellungen.Grunddaten. The configuration is rebuilt on every
            // call, so each load uses the settings current at that moment.
            var einstellungen = await _zeiterfassungEinstellungService.LoadEinstellungenAsync();

            var mapperConfig = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<Model.Entities.Personal.LohnArten, DtoLohnart>()
                    .MapLohnart(einstellungen.Grunddaten);
            });

            // Sorting by LohnArt happens in the query before projection, and ToListAsync
            // materializes the rows, so enumerating the returned value does not query the database
            // again.
            IEnumerable<DtoLohnart> ret = await _ctx.LohnArten
                                                            .OrderBy(l => l.LohnArt)
                                                            .ProjectTo<DtoLohnart>(mapperConfig)
                                                            .ToListAsync();

            return ret;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<DtoTaetigkeit>> LoadTaetigkeitenAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadTaetigkeitenAsync));

            var mapperConfig = _mapperConfigurationFactory.Create(cfg =>
            {
                // Lohnarten receives only the LohnartId values of the TaetigkeitenLohnarten join
                // rows, so a Taetigkeit without links gets an empty collection.
                cfg.CreateMap<Model.Entities.Personal.Taetigkeit, DtoTaetigkeit>()
                   .ForMember(
                       dto => dto.Lohnarten, 
                       t => t.MapFrom(i => i.TaetigkeitenLohnarten.Select(a => a.LohnartId)));
            });

            IEnumerable<DtoTaetigkeit> ret = await _ctx.Taetigkeiten
                                                            .OrderBy(t => t.Bezeichnung)
                                                            .ProjectTo<DtoTaetigkeit>(mapperConfig)
                                                            .ToListAsync();

            return ret;
        }

        /// <inheritdoc/>
        public async Task<IDictionary<int, int>> LoadZuordnungenTaetigkeitKostenartAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadZuordnungenTaetigkeitKostenartAsync));

            // Only Id and Kostenart are selected. ToDictionaryAsync throws if an Id occurs twice,
            // and an empty table yields an empty dictionary.
            var dict = await _ctx.Taetigkeiten
                                        .Select(t => new { t.Id, t.Kostenart })
                                        .ToDictionaryAsync(a => a.Id, a => a.Kostenart);
            return dict;
        }

        #endregion
    }
}
