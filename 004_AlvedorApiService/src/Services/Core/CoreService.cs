/*
 * Gathers in one call the data a client needs after signing in: rights, users, groups, devices,
 * staff, calendar setup, address colours, activity types, licensed modules, two flags and any
 * requested lookups. It also exposes host facts such as machine name, port and server version.
 * Every dependency of GetSetupAsync is resolved from the IServiceProvider through Get<T> during
 * the call rather than injected. The license is fetched first, then the initializer awaits each
 * loader one after another in the written order, and the requested lookups are filled in
 * afterwards.
 */
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Service.Dto.Core;
using Alvedor.Api.Service.Enums.Core;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Core.Contracts;
using Alvedor.Api.Service.Services.Geraet.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Shared.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Core;

/// <summary>
/// Grunddaten, die ein Client nach der Anmeldung einmal lädt (Rechte, Benutzer, Personal, Geräte, Kalender, Lookups, Lizenzmodule)
/// und die Angaben zu diesem Dienst.
/// </summary>
internal class CoreService : ICoreService
{
    /// <summary>
    /// GoogleGeoCodingService reads its API key under the same general Grunddaten key; this class
    /// only reports whether the key is there.
    /// </summary>
    private const string GrdKeyGoogleApiKey = "GoogleApiKey";

    private readonly ILogger<CoreService> _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly IConfiguration _configuration;
    private readonly IVersionService _versionService;
    private readonly IBenutzerContext _benutzerContext;

    public CoreService(ILogger<CoreService> logger, IServiceProvider serviceProvider, IConfiguration configuration,
        IVersionService versionService, IBenutzerContext benutzerContext)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
        _configuration = configuration;
        _versionService = versionService;
        _benutzerContext = benutzerContext;
    }

    public string Hostname => Environment.MachineName;
    /// <summary>
    /// Falls back to 5000 when the configuration has no Port value. BnwinPath has no default and is
    /// null when PathBnWin is absent.
    /// </summary>
    public int LocalPort => _configuration.GetValue("Port", 5000);
    public DtoVersion ServerVersion => _versionService.ServerVersion;
    public string BnwinPath => _configuration.GetValue<string>("PathBnWin");

    public async Task<DtoCoreSetup> GetSetupAsync(LookupType[] lookupTypes, Recht[] rechte)
    {
        _logger.LogTrace("{Method} ({lookupTypes}, {rechte})", nameof(GetSetupAsync), lookupTypes, rechte);

        var benutzerService = Get<IBenutzerService>();
        var personalService = Get<IPersonalService>();
        var geraetService = Get<IGeraetService>();
        var bnSettings = Get<IBnSettingsConfiguration>();
        var license = await Get<ILicenseConnector>().GetLicenseAsync();

        // In the initializer, a null rechte array becomes an empty one. A license module counts
        // for the user when it lists no users, or lists the Anmeldekuerzel under a
        // case-insensitive current-culture comparison. WartungV2 is true only when the
        // ALVEDOR/WartungV2 ini value is exactly "1". IsGoogleApiKeySet is true when any entry
        // under the key has non-empty content.
        var setup = new DtoCoreSetup
        {
            Rechte = await Get<IRechtService>().LoadRechteAsync(rechte ?? []),
            Benutzer = await benutzerService.LoadBenutzerAsync(),
            Benutzergruppen = await benutzerService.LoadBenutzergruppenMitKuerzelAsync(),
            Geraete = await geraetService.LoadGeraeteAsync(),
            Geraetegruppen = await geraetService.LoadGeraetegruppenAsync(),
            Monteurgruppen = await personalService.LoadMonteurgruppenMitPersonalNrAsync(),
            AktivesPersonal = await personalService.LoadAktivesPersonalAsync(),
            KorrespondierendeTeilnehmer = await personalService.LoadKorrespondierendeTeilnehmerAsync(),
            Kalender = await Get<ITerminService>().GetSetupAsync(),
            AdressartHintergrundfarbenRgb = (await Get<IAdresseService>().LoadAdressartHintergrundfarbenRgbAsync()).ToDictionary(a => (int)a.Key, a => a.Value),
            ArchivThumbnailSupportedFileExtensions = Get<IThumbnailService>().ThumbnailSupportedFileExtensions,
            Aktivitaetenarten = await Get<IAktivitaetenArtService>().LoadArtenAsync(false),
            // Module der Lizenz ohne Benutzerzuordnung oder mit dem angemeldeten Benutzer
            LizenzierteModule = license.Modules
                .Where(m => m.Users.Count == 0 || m.Users.Contains(_benutzerContext.Anmeldekuerzel, StringComparer.CurrentCultureIgnoreCase))
                .Select(m => m.Name).ToList(),
            ServerVersion = ServerVersion,
            PersonalNr = _benutzerContext.Personalnummer,
            WartungV2 = Get<IIniHelper>().GetIniValue(bnSettings.BnContrlIniFilePath, "ALVEDOR", "WartungV2") == "1",
            IsGoogleApiKeySet = (await Get<IGrunddatenService>().LoadAllgemeinAsync(GrdKeyGoogleApiKey)).Any(g => !string.IsNullOrEmpty(g.GrdInhalt))
        };

        // A null lookupTypes array adds no lookups. Distinct keeps a repeated type from being
        // built twice, and a type without a case is skipped.
        foreach (var lookupType in (lookupTypes ?? []).Distinct())
        {
            switch (lookupType)
            {
                case LookupType.ProjektHauptstatus:
                    setup.Lookups.ProjektHauptstatus = ToLookup(Get<IProjektService>().GetHauptstatusLookup());
                    break;
                case LookupType.AktivitaetZustaendigkeiten:
                    setup.Lookups.AktivitaetZustaendigkeiten = ToLookup(Get<IAktivitaetenService>().GetZustaendigkeitLookup());
                    break;
                case LookupType.AktivitaetStatus:
                    setup.Lookups.AktivitaetStatus = ToLookup(Get<IAktivitaetenService>().GetAktivitaetStatusLookup());
                    break;
                case LookupType.ArchivBezugsarten:
                    setup.Lookups.ArchivBezugsarten = ToLookup(Get<IArchivService>().GetBezugsartenLookup());
                    break;
                case LookupType.RegieHauptstatus:
                    setup.Lookups.RegieHauptstatus = ToLookup(Get<IRegieService>().GetHauptstatusLookup());
                    break;
                case LookupType.WartAuftragStatus:
                    setup.Lookups.WartAuftragStatus = ToLookup(Get<IWartAuftragService>().GetWartAuftragStatusLookup());
                    break;
            }
        }

        return setup;
    }

    /// <summary>
    /// GetRequiredService throws InvalidOperationException when T is not registered, so a missing
    /// registration fails the whole setup call.
    /// </summary>
    private T Get<T>() => _serviceProvider.GetRequiredService<T>();

    /// <summary>
    /// Re-keys an enum-keyed lookup by each member's integer value, so a member with value 3
    /// becomes key 3. Convert.ToInt32 throws OverflowException for underlying values outside the
    /// int range.
    /// </summary>
    private static IDictionary<int, string> ToLookup<TEnum>(IDictionary<TEnum, string> lookup) where TEnum : Enum
        => lookup.ToDictionary(e => Convert.ToInt32(e.Key), e => e.Value);
}
