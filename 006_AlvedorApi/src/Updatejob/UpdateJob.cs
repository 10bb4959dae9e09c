/*
 * Downloads an updater archive into a folder under local application data, extracts it there and
 * starts the updater executable. It passes the updater this process's id, the configured service
 * name and this program's executable path. Errors from the download onward are logged and not
 * rethrown, so the job ends normally.
 */
using Alvedor.Api.Web;
using Microsoft.Extensions.Logging;
using Quartz;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Alvedor.Api.Svc.Updatejob
{
    internal class UpdateJob : IJob
    {
        private readonly ILogger<UpdateJob> _logger;
        private readonly IHttpConnect _httpConnect;
        private readonly Settings _settings;
        private const string ProgramdataSubDirectory = @"ALVEDOR Informationssysteme GmbH\Alvedor.Api.Updater\";
        private const string UpdaterZipFileName = "Alvedor.Api.Updater.zip";
        private const string UpdaterExeFileName = "Alvedor.Api.Updater.exe";

        public UpdateJob(ILogger<UpdateJob> logger, IHttpConnect httpConnect, Settings settings)
        {
            _logger = logger;
            _httpConnect = httpConnect;
            _settings = settings;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            _logger.LogTrace("{Method} ({job})", nameof(Execute), context);

            // download updater
            var targetFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProgramdataSubDirectory);
            var targetFolderDirectoryInfo = new DirectoryInfo(targetFolderPath);
            if (!targetFolderDirectoryInfo.Exists) targetFolderDirectoryInfo.Create();
            // Only top-level files are deleted, so files left by an earlier run are cleared before
            // the new download; subfolders are kept.
            targetFolderDirectoryInfo.GetFiles().ToList().ForEach(fileInfo => fileInfo.Delete());

            try
            {
                _logger.LogInformation("Downloading {UpdaterZipFileName} to {targetFolderPath}...", UpdaterZipFileName, targetFolderPath);
                var targetFilename = Path.Combine(targetFolderPath, UpdaterZipFileName);
                await _httpConnect.GetFile("https://onlineupdate.vendor.example/", "_BackendUpdater", UpdaterZipFileName, targetFilename).ConfigureAwait(false);
                _logger.LogInformation("Download completed ({UpdaterZipFileName} to {targetFolderPath}).", UpdaterZipFileName, targetFolderPath);

                // Disposing the stream and the archive at the end of this block closes the zip
                // before the updater starts.
                await using (var fileStream = new FileStream(targetFilename, FileMode.Open))
                using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Read))
                {
                    // Overwrite is true, so entries that already exist in the folder are replaced
                    // instead of raising an error.
                    archive.ExtractToDirectory(targetFolderPath, true);
                }

                _logger.LogInformation("{targetFilename} extracted to {targetFolderPath}...", targetFilename, targetFolderPath);



                var thisAssemblyPath = Assembly.GetEntryAssembly()?.Location;
                _logger.LogTrace(Assembly.GetEntryAssembly()?.Location);

                // With no entry assembly location, the archive stays extracted but no updater is
                // started.
                if (thisAssemblyPath != null)
                {
                    _logger.LogInformation("alvedor.Api.Updater.exe Prozess wird gestartet", targetFilename, targetFolderPath);
                    // Points the updater at the executable instead of the dll, e.g. C:\App\Svc.dll
                    // becomes C:\App\Svc.exe.
                    thisAssemblyPath = thisAssemblyPath.Replace(".dll", ".exe");
                    var pid = Process.GetCurrentProcess().Id;

                    var updaterExe = Path.Combine(targetFolderPath, UpdaterExeFileName);
                    // Quoting keeps paths with spaces as one argument; pid 4242, service MySvc and
                    // C:\App\Svc.exe give 4242 "MySvc" "C:\App\Svc.exe" "updateBasedOnRings".
                    var arguments = $"{pid} \"{_settings.Servicename}\" \"{thisAssemblyPath}\" \"updateBasedOnRings\"";

                    _logger.LogInformation("Starting {updaterExe} with following aruments: {arguments}", updaterExe, arguments);
                    // Start does not wait for the updater, so the job returns while it runs.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = updaterExe,
                        Arguments = arguments,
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
