/*
 * Decides whether a client or a scope may use the API under the installed license. Each public
 * method first fetches the current license from the license connector. It then hands the license
 * to the module validator for the per-module and per-user checks. LicenseValidAsync also applies
 * its own expiry and update-number gates. ValidateScopeAsync also asks the validator, once per
 * call, whether the online contract for the license key is valid, and combines that answer with
 * the module checks for the requested scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Security
{
  internal class LicenseService : ILicenseService
  {
    /// <summary>
    /// Lowest license update number that LicenseValidAsync accepts: a license with Updatenumber 74
    /// is rejected and 75 passes.
    /// </summary>
    private const int MinLicenseUpdateVersion = 75;
    private readonly ILogger<LicenseService> _logger;
    private readonly ILicenseConnector _licenseConnector;
    private readonly ILicenseModuleValidator _licenseModuleValidator;

    public LicenseService(ILogger<LicenseService> logger, ILicenseConnector licenseConnector, ILicenseModuleValidator licenseModuleValidator)
    {
      _logger = logger;
      _licenseConnector = licenseConnector;
      _licenseModuleValidator = licenseModuleValidator;
    }

    /// <summary>
    /// The checks run in a fixed order and the first one that decides wins: expiry, then minimum
    /// update number, then the fixed client list, then the module validator. An allowlisted client
    /// is therefore still refused when the license has expired.
    /// </summary>
    public async Task<bool> LicenseValidAsync(string clientId, string user)
    {
      _logger.LogTrace("{Method} ({clientId}, {user})", nameof(LicenseValidAsync), clientId, user);

      var license = await _licenseConnector.GetLicenseAsync();

      // Compares against today's date at midnight, so a license whose Expiration is today still
      // passes and only dates before today fail.
      if (license.Expiration < DateTime.Today)
      {
        _logger.LogCritical("License has expired (SN {expiration})", license.Expiration);
        return false;
      }

      if (license.Updatenumber < MinLicenseUpdateVersion)
      {
        _logger.LogCritical("License is not valid. Update version is {updatenumber}. {minLicensedVersion} is required.", license.Updatenumber, MinLicenseUpdateVersion);
        return false;
      }

      // Client IDs in this list get full access without any module or user check; matching ignores
      // case under the current culture.
      if (new[]
          {
            "solution-app",
            "mobiler-monteur",
            "odv",
            "Freitag",
            "eisbaer-client",
            "rexx-client",
            "krauss-client",
            "plantafel-client",
            "api-updater-controller",
            "partner01",
            "partner02",
            "partner03",
            "partner04",
            "bnwin",
            "partner05",
            "partner06",
            "cr-portal",
            "mytga",
            "partner07",
            "partner08",
            "partner09",
            "partner10",
            "hallo-petra"
          }.Any(i => string.Equals(clientId, i, StringComparison.CurrentCultureIgnoreCase)))
      {
        _logger.LogInformation("ClientId ({clientId}) allows full access...", clientId);
        return true;
      }

      // Client IDs ending in -connect or -desktop, in any case, are validated as modules under
      // their own ID without a user. For example, 'x-connect' goes to the two-argument overload,
      // while every other client ID is checked together with the user.
      return clientId.EndsWith("-connect", StringComparison.CurrentCultureIgnoreCase) || clientId.EndsWith("-desktop", StringComparison.CurrentCultureIgnoreCase)
        ? _licenseModuleValidator.LicenseValid(license, clientId)
        : _licenseModuleValidator.LicenseValid(license, clientId, user);
    }

    /// <summary>
    /// Maps a requested scope to the license checks it needs. The scope is matched exactly and
    /// case-sensitively, and an unknown scope yields false.
    /// </summary>
    public async Task<bool> ValidateScopeAsync(string scope, string user)
    {
      _logger.LogTrace("{Method} ({clientId}, {user})", nameof(ValidateScopeAsync), scope, user);

      var license = await _licenseConnector.GetLicenseAsync();

      // Fetched once per call and reused by every switch arm. Because && short-circuits, the
      // awaited external-program checks run only when this value is true.
      var onlineVertragValid = await _licenseModuleValidator.OnlineVertragValidAsync(license.LicenseKey);

      // Most arms need the online contract plus one or more module licenses. Often that is either
      // a general PWA_KWPINFO seat or the scope's own PWA module for the user, sometimes combined
      // with a module checked without a user. 'lizenzierung' needs the user to be exactly 'ADMIN'
      // (ordinal, case-sensitive), and 'cr-portal', 'openid', 'kwpapi' and 'offline_access' are
      // always granted.
      return scope switch
      {
        "adressverwaltung" => onlineVertragValid && (_licenseModuleValidator.LicenseValid(license, "PWA_KWPINFO", user) || _licenseModuleValidator.LicenseValid(license, "PWA_ADRESSEN", user)),
        "aktivitaetenverwaltung" => onlineVertragValid && (
          _licenseModuleValidator.LicenseValid(license, "PWA_KWPINFO", user) || _licenseModuleValidator.LicenseValid(license, "PWA_AKTIVITAETEN", user))
                                    && _licenseModuleValidator.LicenseValid(license, "AktivitaetenManagement"),
        "archiv" => onlineVertragValid && (_licenseModuleValidator.LicenseValid(license, "PWA_KWPINFO", user) || _licenseModuleValidator.LicenseValid(license, "PWA_ARCHIV", user)),
        "archivupload" => onlineVertragValid && (
          _licenseModuleValidator.LicenseValid(license, "PWA_KWPINFO", user) || _licenseModuleValidator.LicenseValid(license, "PWA_ARCHIV", user))
                           && _licenseModuleValidator.LicenseValid(license, "Vorgangsarchivierung"),
        "benutzerkalender" => onlineVertragValid && (_licenseModuleValidator.LicenseValid(license, "PWA_KWPINFO", user) || _licenseModuleValidator.LicenseValid(license, "PWA_BENUTZERKALENDER", user)),
        "mfrapi" => onlineVertragValid && _licenseModuleValidator.LicenseValid(license, "MfrConnect"),
        "monteursteuerung" => onlineVertragValid && _licenseModuleValidator.LicenseValid(license, "PWA_MONTEURSTEUERUNG", user)
                              && _licenseModuleValidator.LicenseValid(license, "Monteursteuerung"),
        "projektampel" => onlineVertragValid && _licenseModuleValidator.LicenseValid(license, "PWA_PROJEKTAMPEL", user) && _licenseModuleValidator.LicenseValid(license, "Projektampel_Desktop"),
        "zeiterfassung" => onlineVertragValid && (
          _licenseModuleValidator.LicenseValid(license, "PWA_ZEITERFASSUNG", user) || _licenseModuleValidator.LicenseValid(license, "PWA_MOBILERMONTEUR", user)),
        "wartungswesen" => _licenseModuleValidator.LicenseValid(license, "Wartungswesen"),
        "wartung-app" => onlineVertragValid && _licenseModuleValidator.LicenseValid(license, "Wartungswesen") && _licenseModuleValidator.LicenseValid(license, "PWA_WARTUNGSWESEN", user),
        "lizenzierung" => "ADMIN".Equals(user),
        "cr-portal" or "openid" or "kwpapi" or "offline_access" => true,
        "mobmont" => onlineVertragValid && _licenseModuleValidator.LicenseValid(license, "PWA_MOBILERMONTEUR_V2", user),
        "artscanner" => onlineVertragValid && _licenseModuleValidator.LicenseValid(license, "PWA_ARTIKELSCAN", user),
        // external
        "odv-workforce" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "Odv-Workforce"),
        "freitag-adresse" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "Freitag-Adresse"),
        "eisbaer-api" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "Eisbaer-Api"),
        "ndb-rexx-api" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "ndb-rexx-api"),
        "krauss-api" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "krauss-api"),
        // modules
        "vorgangsanzeige" => onlineVertragValid && (_licenseModuleValidator.LicenseValid(license, "PWA_KWPINFO", user) || _licenseModuleValidator.LicenseValid(license, "PWA_VORGANGSANZEIGE", user)),
        "archiv-pdfkit" => onlineVertragValid && _licenseModuleValidator.LicenseValid(license, "PWA_ARCHIV_PDFKIT", user),
        "lieferschein-api" => onlineVertragValid && _licenseModuleValidator.LicenseValid(license, "PWA_LIEFERSCHEIN", user) && _licenseModuleValidator.LicenseValid(license, "Bestellwesen")
                              && _licenseModuleValidator.LicenseValid(license, "Vorgangsarchivierung"),

        // external
        "archiv-extern" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "archiv-extern"),
        "termin-extern" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "termin-extern"),
        "adresse-extern" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "adresse-extern"),
        "aktivitaet-extern" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "aktivitaet-extern"),
        "vorgang-extern" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "vorgang-extern"),
        "zeiterfassung-extern" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "zeiterfassung-extern"),
        "mytga" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "mytga"),
        "checkliste" => onlineVertragValid && _licenseModuleValidator.LicenseValid(license, "PWA_CHECKLISTE", user),
        "monteur-assist-360" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "MonteurAssist360"),
        "benutzer-extern" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "benutzer-extern"),
        "mobmont-extern" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "mobmont-extern"),
        "hallo-petra" => onlineVertragValid && await _licenseModuleValidator.IsExternalProgramModuleValidAsync(license.LicenseKey, "hallo-petra"),
        _ => false
      };
    }

    /// <summary>
    /// Checks only the PWA_MOBILERMONTEUR_V2 module for this user against the current license.
    /// </summary>
    public async Task<bool> IsUserMobMonteurV2LicensedAsync(string user)
    {
      _logger.LogTrace("{Method} ({user})", nameof(IsUserMobMonteurV2LicensedAsync), user);

      var license = await _licenseConnector.GetLicenseAsync();

      return _licenseModuleValidator.LicenseValid(license, "PWA_MOBILERMONTEUR_V2", user);
    }

    /// <summary>
    /// Batch form of the single-user check: the license is fetched once and reused for every user
    /// in the sequence.
    /// </summary>
    public async Task<Dictionary<string, bool>> AreUsersMobMonteurV2LicensedAsync(IEnumerable<string> users)
    {
      _logger.LogTrace("{Method} ({users})", nameof(AreUsersMobMonteurV2LicensedAsync), users);

      var license = await _licenseConnector.GetLicenseAsync();

      var result = new Dictionary<string, bool>();

      foreach (var userName in users)
      {
        // TryAdd keeps the first result for a repeated name and ignores later ones. The default
        // comparer is case-sensitive, so 'ab' and 'AB' get separate entries, and a null name makes
        // the add throw.
        result.TryAdd(userName, _licenseModuleValidator.LicenseValid(license, "PWA_MOBILERMONTEUR_V2", userName));
      }

      return result;
    }
  }
}
