/*
 * Loads the positions of a regie order as DtoRegiePosition lists. The access check on the injected
 * IRegieService is awaited before any position is read. The generic type parameter is passed only
 * to that access check. The position query itself always reads RegiePos rows filtered by PosProj.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.MyTga;
using Alvedor.Api.Model;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.Entities.Regie;

namespace Alvedor.Api.Service.Services.MyTga
{
    internal class RegieService : Contracts.IRegieService
    {
        private readonly ILogger<RegieService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly Services.Contracts.IRegieService _regieService;

        public RegieService(ILogger<RegieService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, Services.Contracts.IRegieService regieService)
        {
            _logger = logger;
            _ctx = ctx;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _regieService = regieService;
        }

        /// <summary>
        /// The non-generic entry point fixes the access check to the Regie type. WartungService
        /// calls the generic overload with RegieWartung instead.
        /// </summary>
        public async Task<IEnumerable<DtoRegiePosition>> LoadRegiePositionenAsync(string regienummer)
        {
            _logger.LogTrace("{Method} ({regienummer})", nameof(LoadRegiePositionenAsync), regienummer);
            return await LoadRegiePositionenAsync<Regie>(regienummer);
        }

        /// <summary>
        /// If EnsureRegieZugriffAsync throws, the exception leaves this method before the mapping
        /// is built or the database is queried.
        /// </summary>
        public async Task<IEnumerable<DtoRegiePosition>> LoadRegiePositionenAsync<T>(string regienummer) 
            where T : RegieBase
        {
            _logger.LogTrace("{Method}<{T}> ({regienummer})", nameof(LoadRegiePositionenAsync), typeof(T), regienummer);

            await _regieService.EnsureRegieZugriffAsync<T>(regienummer);
            
            // The casts turn the nullable quantity and price columns into decimal? on the DTO, so
            // a null column stays null. PosLText receives the shortened PosLText255 column, and
            // PosLTextKomplett receives the full text.
            var mapperConfiguration = _mapperConfigurationFactory.Create(cfg => 
                cfg.CreateMap<RegiePos, DtoRegiePosition>()
                .ForMember(d => d.PosMenge, opt => opt.MapFrom(e => e.PosMenge == null ? null : (decimal?)e.PosMenge))
                .ForMember(d => d.PosLText, opt => opt.MapFrom(e => e.PosLText255))
                .ForMember(d => d.PosLTextKomplett, opt => opt.MapFrom(e => e.PosLText))
                .ForMember(d => d.PosEp, opt => opt.MapFrom(e => e.PosEP == null ? null : (decimal?)e.PosEP))
                .ForMember(d => d.PosGp, opt => opt.MapFrom(e => e.PosGP == null ? null : (decimal?)e.PosGP))
            );

            // ProjectTo translates the mapping into the SQL select. The OrderBy then sorts on the
            // projected PosKey, and the sorting is part of the same query.
            return await _ctx.RegiePos
                .Where(r => r.PosProj == regienummer)
                .ProjectTo<DtoRegiePosition>(mapperConfiguration)
                .OrderBy(p => p.PosKey)    
                .ToListAsync();
        }
    }
}
