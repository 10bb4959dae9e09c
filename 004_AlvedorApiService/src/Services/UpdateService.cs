/*
 * Works out update information for client apps and launches the backend's own updater.
 * GetUpdateInfoAsync sends legacy clients to GetUpdateInfoLegacyAsync, which compares the server
 * version reported by a license relay with the client's version text. Other clients get the
 * current version from an update distributor, keyed by the address short code and an application
 * id. StartUpdaterAsync first checks whether the relay server changed, then downloads and extracts
 * an updater archive into a per-user folder, writes the updater's JSON configuration there and
 * starts the updater process. StartUpdaterManuallyAsync runs the same steps behind an admin-only
 * check.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Core;
using Alvedor.Api.Service.Enums.Core;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Lizenzierung.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Contracts;
using Alvedor.Api.Shared.Dto.Update;
using Alvedor.Api.Web.Contracts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services
{
    internal class UpdateService : IUpdateService
    {
        private readonly ILogger<UpdateService> _logger;
        private readonly IVersionService _versionService;
        private readonly IHttpConnect _httpConnect;
        private readonly IConfiguration _configuration;
        private readonly ILicenseConnector _licenseConnector;
        private readonly IBenutzerContext _benutzerContext;
        private readonly IServiceSettings _serviceSettings;
        private readonly IRelayConnectService _relayConnectService;
        private readonly IWeblizenzConnectService _weblizenzConnectService;
        /// <summary>
        /// Subfolder below the per-user local application data folder that holds the downloaded
        /// archive, the extracted updater and its configuration; StartUpdaterAsync deletes every
        /// file directly inside it on each run.
        /// </summary>
        private const string ProgramdataSubDirectory = @"ALVEDOR Informationssysteme GmbH\Alvedor.Api.Updater\";
        private const string UpdaterZipFileName = "Alvedor.Api.Updater-getrennte-Versionierung.zip";
        private const string UpdaterExeFileName = "Alvedor.Api.Updater.exe";
        private const string UpdaterConfigurationFileName = "UpdaterConfiguration.json";

        /// <summary>
        /// Application ids sent to the update distributor: bnAppV2 clients use 0, and every other
        /// non-legacy client type uses 1.
        /// </summary>
        private const int ApplikationIdBnApp = 0;
        private const int ApplikationIdMobilerMonteur = 1;

        public UpdateService(ILogger<UpdateService> logger, IVersionService versionService, IHttpConnect httpConnect,
            IConfiguration configuration, ILicenseConnector licenseConnector, IBenutzerContext benutzerContext,
            IServiceSettings serviceSettings, IRelayConnectService relayConnectService, IWeblizenzConnectService weblizenzConnectService)
        {
            _logger = logger;
            _versionService = versionService;
            _httpConnect = httpConnect;
            _configuration = configuration;
            _licenseConnector = licenseConnector;
            _benutzerContext = benutzerContext;
            _serviceSettings = serviceSettings;
            _relayConnectService = relayConnectService;
            _weblizenzConnectService = weblizenzConnectService;
        }

        /// <summary>
        /// A failure in any step, including the address short code load or the HTTP call, is logged
        /// and turned into an empty DtoUpdateInfoLegacy instead of an exception.
        /// </summary>
        public async Task<DtoUpdateInfoLegacy> GetUpdateInfoAsync(string versionText, ClientType clientType)
        {
            try
            {
                _logger.LogTrace("{Method} ({versionText})", nameof(GetUpdateInfoAsync), versionText);

                if (clientType == ClientType.LegacyClient)
                {
                    return await GetUpdateInfoLegacyAsync(versionText, clientType);
                }

                var adresskuerzelDto = await _weblizenzConnectService.LoadAdresskuerzelAsync();
                // Only bnAppV2 maps to the bnApp id; any other non-legacy client type falls to the
                // MobilerMonteur id.
                var applikationId = clientType == ClientType.bnAppV2
                    ? ApplikationIdBnApp
                    : ApplikationIdMobilerMonteur;

                // The address short code identifies the installation to the distributor and is
                // inserted into the query string as is, without URL encoding.
                var requestUri = "https://pwaidentity.alvedor.example/relay/alvedor-updatedistributor/api/Update/Applikation?" +
                                 $"adresskuerzel={adresskuerzelDto.Value}&applikationId={applikationId}";
                
                var updateInfo = await _httpConnect.GetAsync<Alvedor.Api.Shared.Dto.Update.DtoUpdateInfo>(requestUri, string.Empty);

                // Example: a distributor version whose text is 5.1.2 yields AppVersion 5.1.2 and
                // package name Version_5.1.2.zip, under the path chosen by GetUpdatePath.
                return new DtoUpdateInfoLegacy
                {
                    AppVersion = updateInfo.Version.ToString(),
                    UpdatePackagePath = GetUpdatePath(clientType),
                    UpdatePackageName = $"Version_{updateInfo.Version}.zip",
                };

            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                return new DtoUpdateInfoLegacy();
            }
        }

        private string GetUpdatePath(ClientType clientType)
        {
            _logger.LogTrace("{Method} ({clientType})", nameof(GetUpdatePath), clientType);

            // Only MobilerMonteur gets its own directory, and that directory name comes from the
            // enum member name, so renaming the member changes the URL.
            var dirName = clientType == ClientType.MobilerMonteur
                ? nameof(ClientType.MobilerMonteur) 
                : "bnApp"; //all other clients must use the updates of bnApp.

            return $"https://update.alvedor.example/{dirName}/";
        }
        
        /// <summary>
        /// Posts this service's ServerVersion to the relay and receives the newest version. The DTO
        /// is filled only when the client should update, so an empty DTO means no update, a
        /// malformed answer or an error.
        /// </summary>
        private async Task<DtoUpdateInfoLegacy> GetUpdateInfoLegacyAsync(string versionText, ClientType clientType)
        {
            try
            {
                _logger.LogTrace("{Method} ({versionText})", nameof(GetUpdateInfoLegacyAsync), versionText);

                var requestUri = $"{"https://license-relay.alvedor.example/relay/web-license-api/upd"}/Updater/GetAppVersion?clientType={clientType}";
                
                var serverVersion = await _httpConnect.PostAndReceiveAsync<DtoVersion, DtoVersion>(requestUri, string.Empty, _versionService.ServerVersion);

                // Server version texts listed here set IsStoreUpdateNeeded on the result.
                var exceptions = new List<string>
                {
                    "0.0.0"
                };

                var dtoUpdateInfoLegacy = new DtoUpdateInfoLegacy();

                //Wenn die Version nicht im richtigen Format zurückkommt.
                if (serverVersion.Major == 0 && serverVersion.Minor == 0) 
                {
                    return dtoUpdateInfoLegacy;
                }

                // An exact text match ends early, so a client already on the server's full version
                // gets an empty DTO.
                var serverVersionText = serverVersion.ToString();
                if (serverVersionText == versionText) //Client ist Aktuell
                {
                    return dtoUpdateInfoLegacy;
                }

                // Builds a three-part Version from Major, Minor and Build only, so it can be
                // compared with the client's parsed text. For example, a server version of 2.3.4
                // compared against client text "2.3.4" is equal, which leaves the DTO empty.
                var serverVersionWithoutBuild = new Version(serverVersion.Major, serverVersion.Minor, serverVersion.Build);

                // A missing or unparsable client version always gets the server package, since
                // there is nothing to compare it against.
                if (string.IsNullOrEmpty(versionText) || !Version.TryParse(versionText, out var clientVersion))
                {
                    dtoUpdateInfoLegacy.UpdatePackageName = $"Version_{serverVersion}.zip";
                    dtoUpdateInfoLegacy.AppVersion = serverVersion.ToString();
                    dtoUpdateInfoLegacy.UpdatePackagePath = GetUpdatePackagePathLegacy(clientType);
                }
                else if (serverVersionWithoutBuild != clientVersion)
                {
                    dtoUpdateInfoLegacy.UpdatePackageName = $"Version_{serverVersion}.zip";
                    dtoUpdateInfoLegacy.AppVersion = serverVersion.ToString();
                    dtoUpdateInfoLegacy.UpdatePackagePath = GetUpdatePackagePathLegacy(clientType);
                }

                dtoUpdateInfoLegacy.IsStoreUpdateNeeded = exceptions.Contains(serverVersionText);

                return dtoUpdateInfoLegacy;
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                return new DtoUpdateInfoLegacy();
            }
        }

        /// <summary>
        /// Each known client type reads its own configuration key and falls back to a built-in URL
        /// when the key is absent; a null or any other client type uses the general
        /// UpdatePackageUrl key.
        /// </summary>
        private string GetUpdatePackagePathLegacy(ClientType? clientType)
        {
            _logger.LogTrace("{Method} ({clientType})", nameof(GetUpdatePackagePathLegacy), clientType);

            if (clientType.HasValue)
            {
                switch (clientType.Value)
                {
                    case ClientType.MobilerMonteur:
                        return _configuration.GetValue<string>("UpdatePackageUrlbnMobMonteur") ??
                               "https://bnappupdate.alvedor.example/FrontendUpdates_bnmobmonteur/";
                    case ClientType.bnAppV2:
                        return _configuration.GetValue<string>("UpdatePackageUrlBnAppV2") ??
                               "https://bnappupdate.alvedor.example/FrontendUpdates_bnAppV2/";
                }
            }

            return _configuration.GetValue<string>("UpdatePackageUrl") ??
                   "https://bnappupdate.alvedor.example/FrontendUpdates/";
        }

        /// <summary>
        /// Only a user whose login short code equals ADMIN, ignoring case, may start the updater;
        /// anyone else gets an UnauthorizedAccessException before any download happens.
        /// </summary>
        public async Task StartUpdaterManuallyAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(StartUpdaterManuallyAsync));

            if(!_benutzerContext.Anmeldekuerzel.Equals("ADMIN", StringComparison.CurrentCultureIgnoreCase))
                throw new UnauthorizedAccessException("Sie sind nicht berechtigt die Updateroutine manuell zu starten!");
            _logger.LogWarning($"Updater wird manuell gestartet.");
            await StartUpdaterAsync();
        }

        /// <summary>
        /// The relay check and the download-to-start steps each log and swallow their exceptions,
        /// so only the folder preparation in between can throw to the caller.
        /// </summary>
        public async Task StartUpdaterAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(StartUpdaterAsync));

            // Becomes true only when the relay check succeeds and finds a different relay URL; it
            // is passed to the updater as ForceRestart.
            var forceRestart = false;
            
            try
            {
                // Compares the relay URL the service currently uses with the one computed now,
                // ignoring case. If this check fails, the error is only logged, forceRestart stays
                // false and the update still proceeds.
                var relayConfig = await _relayConnectService.BuildAuthorityUrlAsync();
                _logger.LogInformation($"Active RelayServer: {{relayUri}}", _serviceSettings.CurrentRelayServerUri);
                _logger.LogInformation($"New RelayServer: {{relayUri}}", relayConfig.AuthorityUrlComputed);
                if (!string.Equals(_serviceSettings.CurrentRelayServerUri, relayConfig.AuthorityUrlComputed,
                        StringComparison.CurrentCultureIgnoreCase))
                {
                    _logger.LogWarning($"Es wurde ein Relay-Wechsel auf {{newRelayUri}} initiert; der Service \"{{servicename}}\" wird neu gestartet.",
                        relayConfig.RelayUrl, _serviceSettings.CurrentServiceName);
                    forceRestart = true;
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Fehler beim Prüfen des Load-Balancers: {{message}}", e.Message);
            }

            var targetFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProgramdataSubDirectory);

            var targetFolder = new DirectoryInfo(targetFolderPath);
            if (!targetFolder.Exists)
                targetFolder.Create();

            // Clears files left from an earlier run so old updater binaries or configuration don't
            // mix with the new ones; subdirectories are not removed. This runs outside any try
            // block, so an exception here reaches the caller.
            targetFolder.GetFiles().ToList().ForEach(fileInfo => fileInfo.Delete());

            try
            {
                _logger.LogInformation($"Downloading {{{nameof(UpdaterZipFileName)}}} to {{{nameof(targetFolderPath)}}}...",  UpdaterZipFileName, targetFolderPath);

                var targetFilename = Path.Combine(targetFolderPath, UpdaterZipFileName);

                // Downloads from the configured online update base URL, or a built-in default,
                // into the folder that was just cleared.
                await _httpConnect.GetFileAsync(
                    url: _configuration.GetValue("CentralTargets:OnlineUpdateUrl", "https://onlineupdate.alvedor.example/"),
                    sourceDirectory: @"ApplikationUpdates/BackendApi",
                    sourceFilename: UpdaterZipFileName, 
                    targetFilename);

                _logger.LogInformation($"Download completed ({{{nameof(UpdaterZipFileName)}}} to {{{nameof(targetFolderPath)}}}).",  UpdaterZipFileName, targetFolderPath);

                // Extraction overwrites existing files, which matters because the archive is
                // extracted into the same folder it was downloaded to.
                await using (var updaterArchiv = new FileStream(targetFilename, FileMode.Open))
                {
                    using (var archive = new ZipArchive(updaterArchiv, ZipArchiveMode.Read))
                    {
                        archive.ExtractToDirectory(targetFolderPath, true);
                    }
                }

                _logger.LogInformation($"{{targetFilename}} extracted to {{targetFolderPath}}...", targetFilename, targetFolderPath);

                // The entry assembly location is the running service's file; if it is null,
                // nothing is started and the method ends quietly after extraction.
                var executingAssembly = Assembly.GetEntryAssembly()?.Location;
                _logger.LogTrace(Assembly.GetEntryAssembly()?.Location);
                if (executingAssembly != null)
                {
                    _logger.LogInformation("alvedor.Api.Updater.exe Prozess wird gestartet");
                    // Turns the service's .dll path into its .exe path, for example Service.dll
                    // into Service.exe, which the updater receives as ServiceFileName.
                    executingAssembly = executingAssembly.Replace(".dll", ".exe");
                    //Starten des Updater-Programmes.
                    var processId = Process.GetCurrentProcess().Id;

                    var updaterExe = Path.Combine(targetFolderPath, UpdaterExeFileName);

                    var configuration = new UpdaterConfiguration
                    {
                        LicenseSerial = (await _licenseConnector.GetLicenseAsync()).LicenseKey,
                        ProcessId = processId,
                        ServiceFileName = executingAssembly,
                        ServiceName = _serviceSettings.CurrentServiceName,
                        BnwinPath = _configuration.GetValue<string>("PathBnWin"),
                        ApiVersion = Version.Parse(FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).FileVersion ?? "0.0.0.0"),
                        ForceRestart = forceRestart
                    };

                    var serializedConfiguration = JsonConvert.SerializeObject(configuration);

                    var updaterConfigFilePath = Path.Combine(targetFolderPath, UpdaterConfigurationFileName);

                    // The updater is started without arguments, so this JSON file in its working
                    // directory is the only data shown being passed to it, and it must be written
                    // before Process.Start.
                    await File.WriteAllTextAsync(updaterConfigFilePath, serializedConfiguration);
                    
                    _logger.LogDebug($"Written UpdaterConfiguration to {{{nameof(updaterConfigFilePath)}}}", updaterConfigFilePath);

                    _logger.LogInformation($"Starting {{{nameof(updaterExe)}}} without aruments", updaterExe);

                    // The started process is neither awaited nor tracked; this method returns
                    // right after starting it.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = updaterExe,
                        WorkingDirectory = targetFolderPath
                    });
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
        }
    }
}
