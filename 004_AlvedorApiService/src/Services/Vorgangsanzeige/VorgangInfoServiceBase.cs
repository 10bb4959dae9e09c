/*
 * Gives derived process services a logger and a per-call AutoMapper configuration that maps any
 * IAuftrag entity to DtoVorgangInfo. The configuration is built through the injected factory on
 * every call, so the given kind and number are fixed into that call's mapping.
 */
using AutoMapper;

using Alvedor.Api.Model.Entities;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;

using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige
{
    internal abstract class VorgangInfoServiceBase
    {
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        protected VorgangInfoServiceBase(ILogger logger, IMapperConfigurationFactory mapperConfigurationFactory)
        {
            _mapperConfigurationFactory = mapperConfigurationFactory;
            Logger = logger;
        }

        protected ILogger Logger { get; }

        /// <summary>
        /// The IAuftrag constraint is what lets the mapping read Auftraggeber, ExterneAuftragsnr
        /// and RechnungsAdresse on T.
        /// </summary>
        public IConfigurationProvider CreateMapper<T>(VorgangArt vorgangArt, string vorgangNr) where T : IAuftrag
        {
            Logger.LogTrace("{Method}<{T}> ({vorgangNr})", nameof(CreateMapper), typeof(T), vorgangNr);

            return _mapperConfigurationFactory.Create(cfg =>
            {
                // Vorgangsart and Vorgangsnummer come from the captured arguments, not from entity
                // columns, so every projected row carries the values passed in. The remaining
                // members are read from the entity.
                cfg.CreateMap<T, DtoVorgangInfo>()
                    .ForMember(d => d.Vorgangsart, opt => opt.MapFrom(_ => vorgangArt))
                    .ForMember(d => d.Vorgangsnummer, opt => opt.MapFrom(e => vorgangNr))
                    .ForMember(d => d.Auftraggeber, opt => opt.MapFrom(e => e.Auftraggeber))
                    .ForMember(d => d.ExterneAuftragNr, opt => opt.MapFrom(e => e.ExterneAuftragsnr))
                    .ForMember(d => d.RechnungAdresse, opt => opt.MapFrom(e => e.RechnungsAdresse))
                    ;
                // Address maps are registered in the same configuration that the projection uses.
                cfg.MapAdresse<DtoAdresseDetails>(false);
            });
        }
    }
}
