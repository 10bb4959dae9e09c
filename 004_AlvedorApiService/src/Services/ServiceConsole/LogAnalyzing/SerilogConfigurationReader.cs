/*
 * Holds the Serilog settings, parsed once at construction, and derives the file sink values from
 * them on each access. The first WriteTo entry with a non-empty path supplies the arguments. That
 * path yields the log directory and the file extension.
 */
using Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Configuration;
using Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Contracts;
using Microsoft.Extensions.Configuration;

namespace Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing
{
    internal class SerilogConfigurationReader
    {
        private SerilogConfiguration LogConf { get; }

        protected SerilogConfigurationReader(ISerilogConfigurationParser parser, IConfiguration configuration)
        {
            LogConf = parser.ParseConfig(configuration);
        }

        public string? CurrentLogDirectory
        {
            get
            {
                // Environment variables are expanded in the directory part only:
                // %TEMP%\logs\app.log gives %TEMP%\logs with %TEMP% expanded. A null path gives
                // null.
                var path = Path.GetDirectoryName(LogFilePattern);
                return path == null ? null : Environment.ExpandEnvironmentVariables(path);
            }
        }

        public string? CurrentLogLevel
        {
            get { return LogConf.MinimumLevel?.Default; }
        }

        protected WriteToArgs? LogFileConfiguration
        {
            get { return LogConf.WriteTo?.FirstOrDefault(wt => wt.Args != null && !string.IsNullOrEmpty(wt.Args.path))?.Args; }
        }

        protected string CurrentLogFileExtension
        {
            get { return Path.GetExtension(LogFilePattern) ?? string.Empty; }
        }

        private string? LogFilePattern
        {
            get { return LogFileConfiguration?.path; }
        }
    }
}
