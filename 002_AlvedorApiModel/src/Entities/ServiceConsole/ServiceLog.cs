/*
 * Status snapshot of a running service: host, process, version, resource figures, log settings,
 * counts of log entries per level, and uptime.
 */
using System;

namespace Alvedor.Api.Model.Entities.ServiceConsole
{
    public partial class ServiceLog
    {
        public string ServiceName { get; set; }
        public string Machine { get; set; }
        public string MachineIpAdresses { get; set; }
        public string AssemblyName { get; set; }
        public string Directory { get; set; }
        /// <summary>
        /// Timestamp is not nullable, so an entry built without one carries DateTime.MinValue.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public int? ProcessId { get; set; }
        public string OS { get; set; }
        public string UserName { get; set; }
        public int? AvailableDiskSpace { get; set; }
        public string Version { get; set; }
        public int? MemoryUsage { get; set; }
        public string LogDirectory { get; set; }
        public string InfoText { get; set; }
        /// <summary>
        /// The interval is stored as a byte, so it only fits 0 to 255 minutes.
        /// </summary>
        public byte? HeartBeatIntervalMinutes { get; set; }
        public bool? Busy { get; set; }
        public string ExecutingMandant { get; set; }
        public string LogLevel { get; set; }
        /// <summary>
        /// The four log counters are plain ints that read 0 until set.
        /// </summary>
        public int LogLevelLines { get; set; }
        public int LogLevelErrors { get; set; }
        public int LogLevelFatals { get; set; }
        public int LogLevelWarnings { get; set; }
        public int? UpTimeSeconds { get; set; }
        
    }
}
