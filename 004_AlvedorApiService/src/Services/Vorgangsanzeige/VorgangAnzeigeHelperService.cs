using AutoMapper;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

/// <summary>
/// Helfer Services für die Vorgangs Anzeige
/// </summary>
internal class VorgangAnzeigeHelperService : IVorgangAnzeigeHelperService
{
    /// <summary>
    /// Dependency Injection von <see cref="ILogger"/>
    /// </summary>
    private readonly ILogger<VorgangAnzeigeHelperService> _logger;

    /// <summary>
    /// Dependency Injection von <see cref="IMapperConfigurationFactory" />
    /// </summary>
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="logger">Dependency Injection für <see cref="ILogger{VorgangAnzeigeHelperService}"/></param>
    /// <param name="mapperConfigurationFactory">Dependency Injection für <see cref="IMapperConfigurationFactory"/></param>
    public VorgangAnzeigeHelperService(ILogger<VorgangAnzeigeHelperService> logger,
                                       IMapperConfigurationFactory mapperConfigurationFactory)
    {
        _logger = logger;
        _mapperConfigurationFactory = mapperConfigurationFactory;
    }

    /// <see cref="IVorgangAnzeigeHelperService.GetAdresse(IEnumerable{DtoAdresseDetails}, string, string)"/>
    public DtoAdresseDetailsRolle GetAdresse(IEnumerable<DtoAdresseDetails> adressen, string adrNrGes, string rolle)
    {
        _logger.LogTrace("{Method} ({adressen}, {adrNrGes}, {rolle})", nameof(GetAdresse), adressen, adrNrGes, rolle);

        // The first address whose AdrNrGes equals adrNrGes is used, and later duplicates are
        // ignored. With no match the method returns null, so callers can drop that role.
        var adresse = adressen.FirstOrDefault(a => a.AdrNrGes == adrNrGes);
        if (adresse == null)
        {
            return null;
        }

        // The configuration is built on every call because the role value is captured in the
        // mapping. A single shared configuration would give every address the same Rolle.
        var config = _mapperConfigurationFactory.Create(cfg =>
        {
            var map = cfg.CreateMap<DtoAdresseDetails, DtoAdresseDetailsRolle>();
            map.ForMember(r => r.Rolle, opt => opt.MapFrom(_ => rolle));
        });
        var mapper = config.CreateMapper();

        return mapper.Map<DtoAdresseDetailsRolle>(adresse);
    }
}
