/*
 * Loads the display information for one maintenance order, looked up by its order number, as a
 * DtoVorgangInfo. A mapper configuration is built for each call, the order query is narrowed by
 * the access restrictions from the rights service, and the result is projected inside the query.
 * An order that does not exist and one the user may not see both end in the same
 * AlvedorDataException.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

///<inheritdoc cref="IVorgangInfoServiceWartung"/>
internal class VorgangInfoServiceWartungV1 : IVorgangInfoServiceWartung
{
    private readonly ILogger<VorgangInfoServiceWartungV1> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IRechtService _rechtService;


    ///<inheritdoc cref="VorgangInfoServiceWartungV1"/>
    public VorgangInfoServiceWartungV1(ILogger<VorgangInfoServiceWartungV1> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _rechtService = rechtService;
    }


    ///<inheritdoc cref="IVorgangInfoBase.LoadVorgangInfoAsync"/>
    public async Task<DtoVorgangInfo> LoadVorgangInfoAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadVorgangInfoAsync), vorgangNr);

        // The mapper is built per call because its map captures vorgangNr as a constant for
        // Vorgangsnummer; Vorgangsart is always set to Wartungsauftrag.
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.CreateMap<WartAuftraege, DtoVorgangInfo>()
                .ForMember(d => d.Vorgangsart, opt => opt.MapFrom(_ => VorgangArt.Wartungsauftrag))
                .ForMember(d => d.Vorgangsnummer, opt => opt.MapFrom(_ => vorgangNr))
                .ForMember(d => d.Auftraggeber, opt => opt.MapFrom(e => e.Auftraggeber))
                .ForMember(d => d.ExterneAuftragNr, opt => opt.MapFrom(e => e.ExtAuftragsNr))
                .ForMember(d => d.RechnungAdresse, opt => opt.MapFrom(e => e.Anlage.RechnungsAdresse));

            // The address map is added to the same configuration because ProjectTo can only
            // project nested members whose maps this mapper knows.
            cfg.MapAdresse<DtoAdresseDetails>(false);
        });

        var query = _ctx.WartAuftraege.AsQueryable();

        // "beschraenkt" (Zugriffsbeschraenkung)
        var beschraenkung = await _rechtService.ErzeugeBeschraenkterWartAuftragAdresszugriffAsync();
        // Null means no restriction. Otherwise each expression adds its own Where, so all must
        // hold: two restrictions give query.Where(r1).Where(r2). An empty collection leaves the
        // query unchanged.
        if (beschraenkung is not null)
            query = beschraenkung.Aggregate(query, (current, beschränkung) => current.Where(beschränkung));

        // The number filter comes after the restrictions, so a blocked order looks the same as a
        // missing one. FirstOrDefault runs synchronously and keeps only the first match if the
        // number is duplicated.
        return query
                   .Where(a => a.AuftragsNr == vorgangNr)
                   .ProjectTo<DtoVorgangInfo>(mapper)
                   .FirstOrDefault()
               ?? throw new AlvedorDataException($"Der Wartungsauftrag mit Auftragsnummer \"{vorgangNr}\" wurde nicht gefunden, oder es darf nicht darauf zugegriffen werden.");
    }
}
