/*
 * Loads the projects belonging to a set of plant numbers after checking read access to maintenance
 * object data. An AutoMapper configuration built on each call maps the Projekt entity to
 * DtoAnlagenProjekt, and the query projects to it in the database.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.Entities.Projekt;

namespace Alvedor.Api.Service.Services.Wartungswesen;

internal class WartungProjektService : IWartungProjektService
{
    private readonly ILogger<WartungProjektService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IRechtService _rechtService;

    public WartungProjektService(ILogger<WartungProjektService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _rechtService = rechtService;
    }

    /// <summary>
    /// An empty list yields no rows. Sorting uses the entity's ProjAnlage before projection,
    /// descending, and there is no further tie-break.
    /// </summary>
    public async Task<IEnumerable<DtoAnlagenProjekt>> LoadAnlagenProjekteAsync(IList<string> anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadAnlagenProjekteAsync), anlagenNr);

        await _rechtService.EnsureZugriffAsync(Recht.WartungsvertraegeZugriffObjektdaten, RechtLevel.Lesen);

        var config = _mapperConfigurationFactory.Create(cfg =>
        {
            // Two members differ in name and are mapped explicitly: KategorieId feeds KategorieKey
            // and AnlagenNr feeds AnlagenNummer. All other members rely on AutoMapper's matching
            // by name.
            cfg.CreateMap<Alvedor.Api.Model.Entities.Projekt.Projekt, DtoAnlagenProjekt>()
                .ForMember(d => d.KategorieKey, opt => opt.MapFrom(r => r.KategorieId))
                .ForMember(d => d.AnlagenNummer, opt => opt.MapFrom(r => r.AnlagenNr));
        });

        return await _ctx.Projekt
            .Where(p => anlagenNr.Contains(p.AnlagenNr))
            .OrderByDescending(p => p.ProjAnlage)
            .ProjectTo<DtoAnlagenProjekt>(config)
            .ToListAsync();
    }
}
