/*
 * Serves project data only after an access check: each load method first awaits
 * EnsureProjektZugriffAsync on the general project service and only then delegates or queries the
 * database context. Project info comes from the general service, while positions and material are
 * projected from entity sets into DTOs with a mapping configuration built on each call. The setup
 * call needs no access check and returns only lookups.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using AlvedorApiModel = Alvedor.Api.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.MyTga;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.MyTga.Contracts;

namespace Alvedor.Api.Service.Services.MyTga
{
    internal class ProjektService : MyTga.Contracts.IProjektService
    {
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        /// <summary>
        /// General project service that supplies the access check, project info and Hauptstatus
        /// lookup; its interface shares this class's interface name, so both are
        /// namespace-qualified.
        /// </summary>
        private readonly Services.Contracts.IProjektService _projektService;
        private readonly AlvedorApiModel.IAlvedorContext _ctx;
        private readonly ILogger<ProjektService> _logger;

        public ProjektService(
            ILogger<ProjektService> logger,
            AlvedorApiModel.IAlvedorContext ctx,
            IMapperConfigurationFactory mapperConfigurationFactory,
            Services.Contracts.IProjektService projektService)
        {
            _ctx = ctx;
            _logger = logger;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _projektService = projektService;
        }

        /// <summary>
        /// The work is synchronous, so the result is wrapped with Task.FromResult instead of using
        /// async.
        /// </summary>
        public Task<DtoProjektSetup> GetSetupAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(GetSetupAsync));

            // The nested initializer fills the Lookups object the DTO already holds rather than
            // assigning a new one.
            var result = new DtoProjektSetup
            {
                Lookups =
                {
                    ProjektHauptstatus = _projektService.GetHauptstatusLookup().AsSetupLookup()
                }
            };

            return Task.FromResult(result);
        }

        public async Task<Alvedor.Api.Service.Dto.Projekte.DtoProjektInfo> LoadProjektInfosAsync(string projektnummer)
        {
            _logger.LogTrace("{Method} ({projektnummer})", nameof(LoadProjektInfosAsync), projektnummer);

            // Awaiting the check first means nothing is loaded for a project unless the check
            // completes.
            await _projektService.EnsureProjektZugriffAsync(projektnummer);
            var result = await _projektService.LoadProjektInfosAsync(projektnummer);
            return result;
        }

        public async Task<IEnumerable<DtoProjektPosition>> LoadProjektPositionenAsync(string projektnummer)
        {
            _logger.LogTrace("{Method} ({projektnummer})", nameof(LoadProjektPositionenAsync), projektnummer);

            await _projektService.EnsureProjektZugriffAsync(projektnummer);
            // The nullable casts keep a missing quantity or price as null in the projection.
            // PosLText receives the shortened PosLText255, and PosLTextKomplett receives the full
            // text.
            var configurationProvider = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<AlvedorApiModel.Entities.Projekt.Position, DtoProjektPosition>()
                    .ForMember(d => d.PosMenge, opt => opt.MapFrom(e => e.PosMenge == null ? (decimal?)null : (decimal?)e.PosMenge))
                    .ForMember(d => d.PosLText, opt => opt.MapFrom(e => e.PosLText255))
                    .ForMember(d => d.PosLTextKomplett, opt => opt.MapFrom(e => e.PosLText))
                    .ForMember(d => d.PosEp, opt => opt.MapFrom(e => e.PosEP == null ? (decimal?)null : (decimal?)e.PosEP))
                    .ForMember(d => d.PosGp, opt => opt.MapFrom(e => e.PosGP == null ? (decimal?)null : (decimal?)e.PosGP))
                    ;
            });
            // ProjectTo turns the mapping into the query's select, so ordering by PosKey applies
            // to the DTO property. A project without positions yields an empty list.
            var result = await _ctx.Position
                .Where(p =>
                    p.PosProj == projektnummer)
                .ProjectTo<DtoProjektPosition>(configurationProvider)
                .OrderBy(p => p.PosKey)
                .ToListAsync();

            return result;
        }

        public async Task<IEnumerable<DtoProjektMaterial>> LoadProjektMaterialAsync(string projektnummer)
        {
            _logger.LogTrace("{Method} ({projektnummer})", nameof(LoadProjektMaterialAsync), projektnummer);

            await _projektService.EnsureProjektZugriffAsync(projektnummer);
            var configurationProvider = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<AlvedorApiModel.Entities.Projekt.PosMat, DtoProjektMaterial>()
                    .ForMember(d => d.Menge, opt => opt.MapFrom(e => e.Menge == null ? (decimal?)null : (decimal?)e.Menge))
                    ;
            });
            // Material rows are ordered by position key, and ArtNr orders rows that share the same
            // position. A project without material yields an empty list.
            var result = await _ctx.PosMat
                .Where(p =>
                    p.ProjNr == projektnummer)
                .ProjectTo<DtoProjektMaterial>(configurationProvider)
                .OrderBy(p => p.PosKey)
                .ThenBy(p => p.ArtNr)
                .ToListAsync();

            return result;
        }
    }
}
