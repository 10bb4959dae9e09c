/*
 * Returns the room-book directory entries of one plant number as DtoRaumbuch after checking read
 * access to maintenance object data. Filtering, sorting by IdVz and projection all run as a single
 * database query through an AutoMapper configuration built on each call.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen;

internal class WartungRaumbuchService : IWartungRaumbuchService
{
    private readonly ILogger<WartungRaumbuchService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IRechtService _rechtService;

    public WartungRaumbuchService(ILogger<WartungRaumbuchService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _rechtService = rechtService;
    }

    /// <summary>
    /// The plant number is compared with MaskeVorgangsnummer; if nothing matches, the result is an
    /// empty list.
    /// </summary>
    public async Task<IEnumerable<DtoRaumbuch>> LoadRaumbuchEintraegeAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadRaumbuchEintraegeAsync), anlagenNr);

        await _rechtService.EnsureZugriffAsync(Recht.WartungsvertraegeZugriffObjektdaten, RechtLevel.Lesen);

        var config = _mapperConfigurationFactory.Create(cfg =>
        {
            // Registers the maps from the MapWartungGeraete extension in the same configuration,
            // so they are available to this projection.
            cfg.MapWartungGeraete();
            // IdVz feeds Key and RaumbuchBez feeds Bezeichnung; all other members map by matching
            // names.
            cfg.CreateMap<RaumbuchVerzeichnisStrukturWartung, DtoRaumbuch>()
                .ForMember(b => b.Key, opt => opt.MapFrom(a => a.IdVz))
                .ForMember(b => b.Bezeichnung, opt => opt.MapFrom(a => a.RaumbuchBez));

            // WartungGeraete also maps to DtoRaumbuch, through matching names only.
            cfg.CreateMap<WartungGeraete, DtoRaumbuch>();
        });


        // Sorting happens on the entity before projection, so entries come out in ascending IdVz,
        // the same value that lands in Key.
        return await _ctx.RaumbuchVerzeichnisStrukturWartung
                        .Where(a => a.MaskeVorgangsnummer == anlagenNr)
                        .OrderBy(a => a.IdVz)
                        .ProjectTo<DtoRaumbuch>(config)
                        .ToListAsync();
    }
}
