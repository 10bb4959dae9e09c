/*
 * Counts log lines by Serilog level in today's log files. It uses the file sink settings that the
 * base reader takes from configuration. The public CountOccurencesAsync gets the directory and
 * extension from the base class and selects the files created or written today. It scans each file
 * with the private per-file overload and adds the results together. The level aliases come from a
 * SerilogLevelFormat built from the same file sink arguments, so the searched strings follow that
 * configuration.
 */
using Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Configuration;
using Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Contracts;
using Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Enums;
using Microsoft.Extensions.Configuration;

namespace Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing
{
    internal class SerilogAnalyzer : SerilogConfigurationReader
    {
        public SerilogAnalyzer(ISerilogConfigurationParser parser, IConfiguration configuration) : base(parser, configuration) { }

        /// <summary>
        /// Returns the number of level-matching lines across today's files, plus the warning, error
        /// and fatal counts. All four values are -1 when no file sink is configured or no file for
        /// today is found, which keeps that case apart from a real zero.
        /// </summary>
        public async Task<(int logLevelLines, int logLevelWarnings, int logLevelErrors, int logLevelFatals)> CountOccurencesAsync()
        {
            if (LogFileConfiguration == null)
            {
                return (-1, -1, -1, -1);
            }

            var logFileNames = GetCurrentLogFiles();
            if (!logFileNames.Any())
            {
                return (-1, -1, -1, -1);
            }

            var logLevelFormat = new SerilogLevelFormat(LogFileConfiguration);

            int warnings = 0;
            int errors = 0;
            int fatals = 0;
            int totalLines = 0;

            foreach (var logFileName in logFileNames)
            {
                var fileCounts = await CountOccurencesAsync(logFileName, logLevelFormat);
                warnings += fileCounts.warnings;
                errors += fileCounts.errors;
                fatals += fileCounts.fatals;
                totalLines += fileCounts.relevant;
            }

            return (totalLines, warnings, errors, fatals);
        }

        private string[] GetCurrentLogFiles()
        {
            // CurrentLogDirectory is null when the sink path has no directory part.
            // Directory.Exists then returns false, so no file is scanned.
            if (!Directory.Exists(CurrentLogDirectory))
            {
                return [];
            }

            return GetFilesWrittenToday(CurrentLogDirectory, CurrentLogFileExtension).Select(x => x.FullName.ToString()).ToArray();
        }

        private static IEnumerable<FileInfo> GetFilesWrittenToday(string directory, string extension)
        {
            // Uses the local date, so after midnight a file last written at 23:59 the day before
            // is left out. A file counts when either its creation time or its last write time
            // falls on today. Refresh makes each FileInfo re-read those times from disk. The
            // extension comparison is exact and case-sensitive, and both sides include the leading
            // dot.
            var today = DateTime.Now.Date;
            var files = new DirectoryInfo(directory).EnumerateFiles().Select(x => { x.Refresh(); return x; }).Where(x => (x.CreationTime.Date == today || x.LastWriteTime.Date == today) && x.Extension == extension).ToArray();
            return files;
        }

        private static async Task<(int warnings, int errors, int fatals, int relevant)> CountOccurencesAsync(string logFilename, SerilogLevelFormat logLevelFormat)
        {
            int verboses = 0;
            int debugs = 0;
            int infos = 0;
            int warnings = 0;
            int errors = 0;
            int fatals = 0;

            var verbose = logLevelFormat.GetLogLevelAlias(LogLevel.Verbose);
            var debug = logLevelFormat.GetLogLevelAlias(LogLevel.Debug);
            var info = logLevelFormat.GetLogLevelAlias(LogLevel.Info);
            var warning = logLevelFormat.GetLogLevelAlias(LogLevel.Warning);
            var error = logLevelFormat.GetLogLevelAlias(LogLevel.Error);
            var fatal = logLevelFormat.GetLogLevelAlias(LogLevel.Fatal);

            // FileShare.ReadWrite lets the file be opened while the logger still holds it open for
            // writing.
            await using var fs = new FileStream(logFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var sr = new StreamReader(fs, System.Text.Encoding.UTF8);

            while (!sr.EndOfStream)
            {
                var line = await sr.ReadLineAsync();

                // Each line is counted at most once, under the first alias it contains, tested in
                // order from Verbose down to Fatal. For example, a line holding both the Info and
                // the Error alias counts as Info only. Lines that match no alias are not counted
                // at all.
                if (line?.Contains(verbose) == true)
                {
                    verboses++;
                }
                else
                    if (line?.Contains(debug) == true)
                    {
                        debugs++;
                    }
                    else
                        if (line?.Contains(info) == true)
                        {
                            infos++;
                        }
                        else
                            if (line?.Contains(warning) == true)
                            {
                                warnings++;
                            }
                            else
                                if (line?.Contains(error) == true)
                                {
                                    errors++;
                                }
                                else
                                    if (line?.Contains(fatal) == true)
                                    {
                                        fatals++;
                                    }
            }

            // relevant is the number of lines that matched any level, not the total number of
            // lines in the file.
            var relevant = verboses + debugs + infos + warnings + errors + fatals;
            return (warnings, errors, fatals, relevant);
        }
    }
}
