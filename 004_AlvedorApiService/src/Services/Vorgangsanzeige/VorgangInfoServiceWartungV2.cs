/*
 * Loads the display information for one maintenance order from the RegieWartung set, matched on
 * ProjNr. The base class builds the mapper for the fixed process kind and number. The query is
 * narrowed by the generic Regie address restrictions before projection. A missing or inaccessible
 * order raises AlvedorDataException.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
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
internal class VorgangInfoServiceWartungV2 : VorgangInfoServiceBase, IVorgangInfoServiceWartung
{
    private readonly IAlvedorContext _ctx;
    private readonly IRechtService _rechtService;


    ///<inheritdoc cref="VorgangInfoServiceWartungV2"/>
    public VorgangInfoServiceWartungV2(ILogger<VorgangInfoServiceWartungV2> logger, IRechtService rechtService, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory) : base(logger, mapperConfigurationFactory)
    {
        _rechtService = rechtService;
        _ctx = ctx;
    }


    ///<inheritdoc cref="IVorgangInfoBase.LoadVorgangInfoAsync"/>
    public async Task<DtoVorgangInfo> LoadVorgangInfoAsync(string vorgangNr)
    {
        Logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadVorgangInfoAsync), vorgangNr);

        // The mapper comes from the base class, configured for RegieWartung with the kind
        // Wartungsauftrag and the requested number.
        var mapper = CreateMapper<RegieWartung>(VorgangArt.Wartungsauftrag, vorgangNr);

        var query = _ctx.RegieWartung.AsQueryable();

        // "beschraenkt" (Zugriffsbeschraenkung)
        var beschraenkung = await _rechtService.ErzeugeBeschraenkterRegieAdresszugriffAsync<RegieWartung>();
        // A null result leaves the query open; otherwise every restriction is chained as its own
        // Where, so all of them must hold.
        if (beschraenkung is not null)
            query = beschraenkung.Aggregate(query, (current, beschränkung) => current.Where(beschränkung));

        // The number is compared with ProjNr, and only the first match is used. The error text is
        // the same as in the V1 lookup, so callers see the same message from either version.
        return query
                   .Where(p => p.ProjNr == vorgangNr)
                   .ProjectTo<DtoVorgangInfo>(mapper)
                   .FirstOrDefault()
               ?? throw new AlvedorDataException($"Der Wartungsauftrag mit Auftragsnummer \"{vorgangNr}\" wurde nicht gefunden, oder es darf nicht darauf zugegriffen werden.");
    }
}
