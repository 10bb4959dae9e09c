/*
 * Decides whether the custom address view is enabled for the current user. Two things are needed:
 * a license in which the external program module "Custom-Adress-View" is valid, and membership of
 * the current user in the group named by the CustomViews:Adresse configuration setting. The two
 * checks run one after the other and both always run, even when the first one already yields
 * false.
 */
using Alvedor.Api.Service.Dto.Benutzer;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Model;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services;

internal class CustomConfigurationService(
    ILogger<CustomConfigurationService> logger,
    ILicenseConnector licenseConnector,
    ILicenseModuleValidator licenseModuleValidator,
    IBenutzerService benutzerService,
    IBenutzerContext benutzerContext,
    IConfiguration configuration)
    : ICustomConfigurationService
{
    private readonly ILogger<CustomConfigurationService> _logger = logger;

    private readonly ILicenseConnector _licenseConnector = licenseConnector;

    private readonly ILicenseModuleValidator _licenseModuleValidator = licenseModuleValidator;

    private readonly IBenutzerService _benutzerService = benutzerService;

    private readonly IBenutzerContext _benutzerContext = benutzerContext;

    private readonly IConfiguration _configuration = configuration;

    public async Task<bool> GetCustomAdressDarstellungAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetCustomAdressDarstellungAsync));
        bool licenseAvailable = await GetCustomAdressLicenseAvailableAsync();
        bool benutzerFound = await GetCustomAdressBenutzerAsync();

        return licenseAvailable && benutzerFound;
    }

    private async Task<bool> GetCustomAdressLicenseAvailableAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetCustomAdressLicenseAvailableAsync));
        License license = await _licenseConnector.GetLicenseAsync();
        return await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "Custom-Adress-View");
    }

    private async Task<bool> GetCustomAdressBenutzerAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetCustomAdressBenutzerAsync));
        // If the setting is missing, this is null, and string.Equals then matches only groups
        // whose name is also null.
        string? erforderlicherGruppenname = _configuration.GetSection("CustomViews:Adresse").Value;

        var aktiveBenutzerMitGruppen = await _benutzerService.LoadAllAktiveBenutzerAsync();

        // The user is matched by login short name with ==, which is case-sensitive, unlike the
        // group comparison below. A user who is not in the active list yields null here and
        // therefore false.
        DtoBenutzerMitGruppenZugaenge? aktuellerBenutzer = aktiveBenutzerMitGruppen.FirstOrDefault(a => a.Anmeldekuerzel == _benutzerContext.Anmeldekuerzel);

        // Example: with CustomViews:Adresse set to "adressen", a user in group "Adressen" passes,
        // because the comparison ignores case under the current culture.
        return aktuellerBenutzer != null && aktuellerBenutzer.GruppenZugaenge.Any(a => string.Equals(a.Gruppe.Gruppenname, erforderlicherGruppenname, StringComparison.CurrentCultureIgnoreCase));
    }
}
