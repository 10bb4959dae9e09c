/*
 * Reads device master data and device groups from the database context and returns them as DTO
 * lists. Each public method builds its own AutoMapper configuration through the injected factory,
 * then uses ProjectTo so the mapping becomes part of the query and only the mapped columns are
 * selected. The methods share no mutable state and can be called in any order. Each result is a
 * materialized list, which is empty when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Geraet;
using Alvedor.Api.Service.Services.Geraet.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Geraet
{
    internal class GeraetService : IGeraetService
    {
        private readonly IAlvedorContext _ctx;
        private readonly ILogger<GeraetService> _logger;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

        /// <summary>
        /// Compared against each device's group value in the group query: a group is kept only if
        /// at least one of its devices has a group value other than this one.
        /// </summary>
        private const int KeineGeraeteGruppeId = -1;
        
        public GeraetService(
            IAlvedorContext ctx,
            ILogger<GeraetService> logger,
            IMapperConfigurationFactory mapperConfigurationFactory)
        {
            _ctx = ctx;
            _logger = logger;
            _mapperConfigurationFactory = mapperConfigurationFactory;
        }

        /// <summary>
        /// Lists devices whose Ausgemustert flag is false, sorted by device number, with Wfm
        /// exposed as Kalenderteilnehmer.
        /// </summary>
        public async Task<IEnumerable<DtoGeraet>?> LoadGeraeteAsync()
        {
            _logger.LogTrace("{Method} ", nameof(LoadGeraeteAsync));
            // The mapping is rebuilt on every call rather than cached in a field, so a change here
            // affects only this method.
            var configuration = _mapperConfigurationFactory.Create(cfg => cfg.CreateMap<Model.Entities.Geraete.GumvStammdaten, DtoGeraet>()
                                                     .ForMember(t => t.Nummer, opt => opt.MapFrom(e => e.Geraetenummer))
                                                     .ForMember(t => t.Name, opt => opt.MapFrom(e => e.Geraetename))
                                                     .ForMember(t => t.Kurztext2, opt => opt.MapFrom(e => e.Kurztext2))
                                                     .ForMember(t => t.Kalenderteilnehmer, opt => opt.MapFrom(e => e.Wfm))
            );

            return await _ctx.GumvStammdaten.Where(g => g.Ausgemustert == false)
                                             .OrderBy(p => p.Geraetenummer)
                                             .ProjectTo<DtoGeraet>(configuration)
                                             .ToListAsync();

        }

        /// <summary>
        /// Each group's Geraete becomes the list of its devices' numbers, so callers get numbers
        /// rather than device objects.
        /// </summary>
        public async Task<IEnumerable<DtoGeraetegruppe>?> LoadGeraetegruppenAsync()
        {
            _logger.LogTrace("{Method} ", nameof(LoadGeraetegruppenAsync));

            var configuration = _mapperConfigurationFactory.Create(cfg => cfg.CreateMap<Model.Entities.Geraete.GumvGeraetegruppen, DtoGeraetegruppe>()
                                                     .ForMember(d => d.Id, opt => opt.MapFrom(e => e.GeraetegruppeId))
                                                     .ForMember(d => d.Bezeichnung, opt => opt.MapFrom(e => e.Geraetegruppe))
                                                     .ForMember(d => d.Geraete, opt => opt.MapFrom(e => e.Geraete.Select(p => p.Geraetenummer)))
            );

            // A group with no devices, or whose devices all carry -1, is left out. For example, a
            // group holding devices with group values -1 and -1 is dropped, while one with -1 and
            // 5 is kept. No ordering is applied, so the database decides the result order.
            return await _ctx.GumvGeraetegruppen
                                     .Where(p => p.Geraete.Any(a => a.Geraetegruppe != KeineGeraeteGruppeId))
                                     .ProjectTo<DtoGeraetegruppe>(configuration)
                                     .ToListAsync();
        }

        /// <summary>
        /// Returns the devices handed out to the given personnel number, including the date since
        /// when each one has been out.
        /// </summary>
        public async Task<IEnumerable<DtoGeraetAusgegeben>?> LoadAusgegebeneGeraeteAsync(int personalNr)
        {
            _logger.LogTrace("{Method}  ({personalNr})", nameof(LoadAusgegebeneGeraeteAsync), personalNr);
            var configuration = _mapperConfigurationFactory.Create(cfg => cfg.CreateMap<Model.Entities.Geraete.GumvStammdaten, DtoGeraetAusgegeben>()
                                                      .ForMember(t => t.Nummer, opt => opt.MapFrom(e => e.Geraetenummer))
                                                      .ForMember(t => t.Name, opt => opt.MapFrom(e => e.Geraetename))
                                                      .ForMember(t => t.Kurztext2, opt => opt.MapFrom(e => e.Kurztext2))
                                                      .ForMember(t => t.Kalenderteilnehmer, opt => opt.MapFrom(e => e.Wfm))
                                                      .ForMember(t => t.AusgegebenSeit, opt => opt.MapFrom(e => e.AusgDatum))
            );

            // Both filters must hold: a device with AusgPersNr 42 but AusgOrt 2 is not returned
            // for personalNr 42.
            return await _ctx.GumvStammdaten.Where(g => g.AusgPersNr == personalNr)
                                             .Where(g => g.AusgOrt == 1)
                                             .OrderBy(p => p.Geraetenummer)
                                             .ProjectTo<DtoGeraetAusgegeben>(configuration)
                                             .ToListAsync();
        }

    }
}
