/*
 * Loads holiday records whose times fall inside a day-aligned window and returns them as DTOs. The
 * AutoMapper configuration is built on each call, and ProjectTo turns the mapping into part of the
 * query, so filtering and projection both run in the database.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Personal;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services
{
    class FeiertagService : IFeiertagService
    {
        private readonly ILogger<FeiertagService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

        public FeiertagService(ILogger<FeiertagService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory)
        {
            _logger = logger;
            _ctx = ctx;
            _mapperConfigurationFactory = mapperConfigurationFactory;
        }

        public async Task<IEnumerable<DtoFeiertag>> LoadFeiertageAsync(DateTime von, DateTime bis)
        {
            _logger.LogTrace("{Method} ({von},{bis})", nameof(LoadFeiertageAsync), von, bis);
            // Ganztag is true only for a start of exactly 00:01 and an end of exactly 23:59. A
            // record running 00:00–23:59 is not all-day. A null time maps to the minimum DateTime.
            var config = _mapperConfigurationFactory.Create(cfg => cfg.CreateMap<Model.Entities.Personal.FeierTage, DtoFeiertag>()
                .ForMember(d => d.Datum, opt => opt.MapFrom(f => f.VonUhrzeit.GetValueOrDefault().Date))
                .ForMember(d => d.UhrzeitVon, opt => opt.MapFrom(f => f.VonUhrzeit.GetValueOrDefault()))
                .ForMember(d => d.UhrzeitBis, opt => opt.MapFrom(f => f.BisUhrzeit.GetValueOrDefault()))
                .ForMember(d => d.Ganztag, opt => opt.MapFrom(f => f.VonUhrzeit.GetValueOrDefault().TimeOfDay.Hours == 0 && f.VonUhrzeit.GetValueOrDefault().TimeOfDay.Minutes == 1 && f.BisUhrzeit.GetValueOrDefault().TimeOfDay.Hours == 23 && f.BisUhrzeit.GetValueOrDefault().TimeOfDay.Minutes == 59))
            );
            // The window runs from midnight of von up to, but excluding, midnight after bis. So
            // bis at 15:00 still includes records ending late that evening.
            return await _ctx.FeierTage.Where(f => f.VonUhrzeit >= von.Date).Where(f => f.BisUhrzeit < bis.AddDays(1).Date).ProjectTo<DtoFeiertag>(config).ToListAsync();
        }
    }
}
