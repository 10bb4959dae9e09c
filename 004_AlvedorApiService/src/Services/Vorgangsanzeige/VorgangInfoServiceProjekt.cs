/*
 * Loads the display data for one project by number, restricted by access filters supplied by
 * IRechtService. It builds the mapping through the base class and narrows the Projekt query with
 * the returned filters. It then projects the first match to DtoVorgangInfo.
 */
using System.Linq.Expressions;

using AutoMapper.QueryableExtensions;

using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Exceptions;

using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige
{
    internal class VorgangInfoServiceProjekt : VorgangInfoServiceBase, IVorgangInfoServiceProjekt, IVorgangInfoBase
    {
        private readonly IAlvedorContext _ctx;
        private readonly IRechtService _rechtService;

        public VorgangInfoServiceProjekt(ILogger<VorgangInfoServiceProjekt> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService)
            : base(logger, mapperConfigurationFactory)
        {
            _ctx = ctx;
            _rechtService = rechtService;
        }

        public async Task<DtoVorgangInfo> LoadVorgangInfoAsync(string vorgangNr)
        {
            Logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadVorgangInfoAsync), vorgangNr);

            var mapper = CreateMapper<Projekt>(VorgangArt.Projekt, vorgangNr);

            var query = _ctx.Projekt.AsQueryable();

            // A null filter means no project-level restriction applies; otherwise only projects
            // that pass it remain in the query.
            var beschraenkungProjekt = await _rechtService.ErzeugeBeschraenkterProjektzugriffAsync();
            if (beschraenkungProjekt != null)
            {
                query = query.Where(beschraenkungProjekt);
            }

            var queryablesProjektAdr = await _rechtService.ErzeugeBeschraenkterProjektAdresszugriffAsync();
            if (queryablesProjektAdr != null)
            {
                // Each address filter is appended with its own Where, so a project must pass all
                // of them; an empty collection leaves the query unchanged.
                query = queryablesProjektAdr.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            }
            // The number filter and the ProjectTo projection are composed before FirstOrDefault
            // executes the query, so only mapped DTO members are read.
            var result = query.Where(p => p.ProjNr == vorgangNr)
                .ProjectTo<DtoVorgangInfo>(mapper)
                .FirstOrDefault();
            // A project that does not exist and one excluded by the access filters both end here
            // with the same data exception.
            return result ?? throw new AlvedorDataException($"Das Projekt mit Projektnummer \"{vorgangNr}\" wurde nicht gefunden, oder es darf nicht darauf zugegriffen werden.");
        }
    }
}
