/*
 * Writes one status row per service instance into ServiceLog. The row is looked up by service
 * display name, machine name and IPv4 address string, then either updated in place or newly added.
 * Both paths fill the same fields from the running process and environment, and save through the
 * shared context. The log directory, level and level counts come from a SerilogAnalyzer built on
 * the passed configuration. Any exception in this work is logged and swallowed, so callers never
 * see a failure.
 */
using Alvedor.Api.Model.Entities.ServiceConsole;
using Alvedor.Api.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Alvedor.Api.Service.Services.ServiceConsole.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing;

namespace Alvedor.Api.Service.Services.ServiceConsole
{
    internal class ServiceInfoWriteService : IServiceInfoWriteService
    {
        private readonly ILogger<ServiceInfoWriteService> _logger;
        private readonly IAlvedorContext _ctx;

        public ServiceInfoWriteService(ILogger<ServiceInfoWriteService> logger, IAlvedorContext ctx)
        {
            _logger = logger;
            _ctx = ctx;
        }

        public async Task WriteMyInformationAsync(byte heartBeatInterval, IConfiguration configuration)
        {
            _logger.LogTrace("{Method}({heartBeatInterval}, {configuration})", nameof(WriteMyInformationAsync), heartBeatInterval, configuration);

            try
            {
                var entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
                if (entryAssembly == null)
                {
                    throw new InvalidOperationException("Konnte Entry Assembly nicht aufloesen");
                }

                // A new analyzer is built on each call, so the Serilog settings are read from the
                // configuration passed in this time.
                var logAnalyzer = new SerilogAnalyzer(new SerilogConfigurationParser(), configuration);

                var serviceName = TextConstants.ServiceDisplayName;
                var machine = Environment.MachineName;
                var machineIpAdresses = GetLocalIpAddresses();

                // The IP string is compared exactly. A changed or added address makes this lookup
                // miss, and a new row is added instead of the old one being updated.
                var serviceLog = await _ctx.ServiceLog
                    .Where(s => s.ServiceName == serviceName)
                    .Where(s => s.Machine == machine)
                    .Where(s => s.MachineIpAdresses == machineIpAdresses)
                    .FirstOrDefaultAsync();

                if (serviceLog != null)
                {
                    await UpdateServiceLogAsync(serviceLog, heartBeatInterval, entryAssembly, logAnalyzer);
                    return;
                }
                await AddServiceLogAsync(heartBeatInterval, entryAssembly, serviceName, machine, machineIpAdresses, logAnalyzer);
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, "Konnte ServiceConsole-Daten nicht schreiben!");
            }
        }

        private async Task AddServiceLogAsync(byte heartBeatInterval, System.Reflection.Assembly entryAssembly, string serviceName, string machine, string machineIpAdresses, SerilogAnalyzer logAnalyzer)
        {
            _logger.LogTrace("{Method}({heartBeatInterval}, {entryAssembly}, {serviceName}, {machine}, {machineIpAdresses}, {logAnalyzer})", nameof(AddServiceLogAsync), heartBeatInterval, entryAssembly, serviceName, machine, machineIpAdresses, logAnalyzer);

            // LogLevel keeps at most the first 10 characters of the configured default level, so a
            // 12-character name is cut to 10. The level counts are filled in afterwards and stay
            // -1 when no log file for today is found.
            var serviceLog = new ServiceLog
            {
                ServiceName = serviceName,
                Machine = machine,
                MachineIpAdresses = machineIpAdresses,
                AssemblyName = entryAssembly.GetName().Name!,
                Directory = Environment.CurrentDirectory,
                Timestamp = DateTime.Now,
                ProcessId = Environment.ProcessId,
                OS = Environment.OSVersion.ToString(),
                UserName = Environment.UserName,
                AvailableDiskSpace = GetDiskSpace(),
                Version = FileVersionInfo.GetVersionInfo(entryAssembly.Location).FileVersion,
                MemoryUsage = GetMemoryUsage(),
                LogDirectory = logAnalyzer.CurrentLogDirectory,
                HeartBeatIntervalMinutes = heartBeatInterval,
                UpTimeSeconds = GetUptimeInSeconds(),
                InfoText = null,
                Busy = null,
                ExecutingMandant = null,
                //Z.B. die 3 vom default.yaml "DEBUG"; von mir auf DB bedingt auf 10 Chars gekuerzt.
                LogLevel = logAnalyzer.CurrentLogLevel?.Length > 10 ? (logAnalyzer.CurrentLogLevel ?? "").Substring(0, 10) : logAnalyzer.CurrentLogLevel
            };

            (serviceLog.LogLevelLines, serviceLog.LogLevelWarnings, serviceLog.LogLevelErrors, serviceLog.LogLevelFatals) = await logAnalyzer.CountOccurencesAsync();

            // AddAsync only starts tracking the entity; SaveChangesAsync performs the insert.
            await _ctx.ServiceLog.AddAsync(serviceLog);
            await _ctx.SaveChangesAsync();
        }

        private async Task UpdateServiceLogAsync(ServiceLog serviceLog, byte heartBeatInterval, System.Reflection.Assembly entryAssembly, SerilogAnalyzer logAnalyzer)
        {
            _logger.LogTrace("{Method}({serviceLog}, {heartBeatInterval}, {entryAssembly} {logAnalyzer})", nameof(UpdateServiceLogAsync), serviceLog, heartBeatInterval, entryAssembly, logAnalyzer);

            {
                serviceLog.AssemblyName = entryAssembly.GetName().Name!;
                serviceLog.Directory = Environment.CurrentDirectory;
                serviceLog.Timestamp = DateTime.Now;
                serviceLog.ProcessId = Environment.ProcessId;
                serviceLog.OS = Environment.OSVersion.ToString();
                serviceLog.UserName = Environment.UserName;
                serviceLog.AvailableDiskSpace = GetDiskSpace();
                serviceLog.Version = FileVersionInfo.GetVersionInfo(entryAssembly.Location).FileVersion;
                serviceLog.MemoryUsage = GetMemoryUsage();
                serviceLog.LogDirectory = logAnalyzer.CurrentLogDirectory;
                serviceLog.HeartBeatIntervalMinutes = heartBeatInterval;
                serviceLog.UpTimeSeconds = GetUptimeInSeconds();
                // An update resets InfoText, Busy and ExecutingMandant to null, so any earlier
                // values in the row are lost.
                serviceLog.InfoText = null;
                serviceLog.Busy = null;
                serviceLog.ExecutingMandant = null;
                //Z.B. die 3 vom default.yaml "DEBUG"; von mir auf DB bedingt auf 10 Chars gekuerzt.
                serviceLog.LogLevel = logAnalyzer.CurrentLogLevel?.Length > 10 ? (logAnalyzer.CurrentLogLevel ?? "").Substring(0, 10) : logAnalyzer.CurrentLogLevel;
            }

            (serviceLog.LogLevelLines, serviceLog.LogLevelWarnings, serviceLog.LogLevelErrors, serviceLog.LogLevelFatals) = await logAnalyzer.CountOccurencesAsync();

            // The row was loaded through this context, so change tracking picks up the assigned
            // fields and SaveChangesAsync writes them.
            await _ctx.SaveChangesAsync();
        }

        private static int GetUptimeInSeconds()
        {
            // Both times are compared in UTC, so a daylight-saving change while the process runs
            // does not shift the result. The int cast drops fractional seconds.
            return (int)(DateTime.UtcNow - System.Diagnostics.Process.GetCurrentProcess().StartTime.ToUniversalTime()).TotalSeconds;
        }

        /// <returns>GBytes</returns>
        private static int GetDiskSpace()
        {
            // Picks the drive whose root directory name, such as C:\, equals the root of the
            // working directory, and returns 0 when none matches. Integer division rounds down, so
            // 5.9 GiB free is reported as 5.
            var rootDrive = DriveInfo.GetDrives().FirstOrDefault(dr => dr.RootDirectory.Name == Path.GetPathRoot(Environment.CurrentDirectory));
            if (rootDrive == null)
            {
                return 0;
            }
            return (int)(rootDrive.AvailableFreeSpace / 1024 / 1024 / 1024);
        }

        /// <returns>MBytes</returns>
        private static int GetMemoryUsage()
        {
            try
            {
                var currentProcess = Process.GetCurrentProcess();
                // Reports private memory in MiB, rounded down. Any exception while reading it
                // yields 0.
                var currentBytes = currentProcess.PrivateMemorySize64;

                return (int)(currentBytes / 1024 / 1024);
            }
            catch
            {
                return 0;
            }
        }

        private static string GetLocalIpAddresses()
        {
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            string msg = "";
            foreach (IPAddress ip in host.AddressList)
            {
                // Only IPv4 addresses are kept, each followed by "; ".
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    msg += ip?.ToString() + "; ";
                }
            }

            return msg.TrimEnd("; ".ToCharArray());
        }
    }
}
