/*
 * Loads the display data for one Regie order by number, applying only the address-based access
 * filters from IRechtService. It then projects the first match to DtoVorgangInfo using the base
 * class mapping. Unlike the project service, it queries no separate order-level restriction.
 */
using System.Linq.Expressions;

using AutoMapper.QueryableExtensions;

using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Exceptions;

using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige
{
    internal class VorgangInfoServiceRegie : VorgangInfoServiceBase, IVorgangInfoServiceRegie, IVorgangInfoBase
    {
        private readonly IAlvedorContext _ctx;
        private readonly IRechtService _rechtService;

        public VorgangInfoServiceRegie(ILogger<VorgangInfoServiceRegie> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService)
            : base(logger, mapperConfigurationFactory)
        {
            _ctx = ctx;
            _rechtService = rechtService;
        }

        public async Task<DtoVorgangInfo> LoadVorgangInfoAsync(string vorgangNr)
        {
            Logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadVorgangInfoAsync), vorgangNr);

            var mapper = CreateMapper<Regie>(VorgangArt.Regie, vorgangNr);

            var query = _ctx.Regie.AsQueryable();

            var queryablesRegieAdr = await _rechtService.ErzeugeBeschraenkterRegieAdresszugriffAsync<Regie>();

            if (queryablesRegieAdr != null)
            {
                // Filters are chained with Where, so a row must satisfy every one. Null or an
                // empty collection leaves the query unrestricted.
                query = queryablesRegieAdr.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            }
            // The given number is compared with the ProjNr property of Regie; the first matching
            // row is projected and returned.
            var result = query.Where(p => p.ProjNr == vorgangNr)
                .ProjectTo<DtoVorgangInfo>(mapper)
                .FirstOrDefault();
            // The caller cannot tell a missing order from an inaccessible one, because both
            // produce this exception.
            return result ?? throw new AlvedorDataException($"Der Regieauftrag mit Regienummer \"{vorgangNr}\" wurde nicht gefunden, oder es darf nicht darauf zugegriffen werden.");
        }
    }
}
