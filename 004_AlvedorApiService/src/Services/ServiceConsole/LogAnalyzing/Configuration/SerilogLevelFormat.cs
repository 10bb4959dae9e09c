using System.Text.RegularExpressions;
using Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Enums;

namespace Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Configuration;

/// <summary>
/// Wie Serilog die Stufe einer Logzeile nach dem outputTemplate der Datei-Senke schreibt (z. B. " [WRN] " bei "[{Level:u3}]"),
/// samt dem festen Text davor und danach, damit nur die Stufe der Zeile und nicht der Nachrichtentext gezählt wird.
/// </summary>
internal class SerilogLevelFormat
{
    /// <summary>Vorgabe der Serilog-Datei-Senke ohne outputTemplate.</summary>
    private const string DefaultFileTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}";

    private static readonly string[] Names = ["Verbose", "Debug", "Information", "Warning", "Error", "Fatal"];

    // Serilogs Kurzformen für die Breiten 1 bis 4
    private static readonly string[][] ShortNames =
    [
        ["V", "Vb", "Vrb", "Verb"], ["D", "De", "Dbg", "Dbug"], ["I", "In", "Inf", "Info"],
        ["W", "Wn", "Wrn", "Warn"], ["E", "Er", "Err", "Eror"], ["F", "Fa", "Ftl", "Fatl"]
    ];

    private readonly string _prefix = string.Empty;
    private readonly string _suffix = string.Empty;
    private readonly string _format;

    public SerilogLevelFormat(WriteToArgs writeToArgs)
    {
        var template = string.IsNullOrEmpty(writeToArgs?.outputTemplate) ? DefaultFileTemplate : writeToArgs.outputTemplate;
        // Matches {Level}, an optional alignment ",n" and an optional format after the colon.
        // "{Level:u3}" gives the format "u3".
        var match = Regex.Match(template, @"\{Level(?:,[^:}]*)?(?::(?<format>[^}]*))?\}");
        if (!match.Success)
        {
            // Without a Level token, prefix and suffix stay empty and the format stays null, so
            // Render returns the full name.
            return;
        }

        _format = match.Groups["format"].Value;
        var before = template[..match.Index];
        // Literal text between the previous token and Level. For the default template this is "
        // [".
        _prefix = before[(before.LastIndexOf('}') + 1)..];
        var after = template[(match.Index + match.Length)..];
        // Literal text up to the next token. For the default template this is "] ", so Warning
        // becomes " [WRN] ".
        _suffix = after.IndexOf('{') < 0 ? after : after[..after.IndexOf('{')];
    }

    /// <summary>
    /// The LogLevel value indexes Names and ShortNames, so its order must match Verbose..Fatal, 0
    /// to 5.
    /// </summary>
    public string GetLogLevelAlias(LogLevel logLevel) => _prefix + Render((int)logLevel) + _suffix;

    private string Render(int level)
    {
        if (string.IsNullOrEmpty(_format))
        {
            return Names[level];
        }

        // A width outside 1 to 4, or no width, gives the full name. "u3" turns Warning into "Wrn"
        // and then "WRN". "u" alone gives "WARNING".
        var name = int.TryParse(_format[1..], out var width) && width is >= 1 and <= 4 ? ShortNames[level][width - 1] : Names[level];
        return _format[0] switch
        {
            'u' => name.ToUpperInvariant(),
            'w' => name.ToLowerInvariant(),
            _ => name
        };
    }
}
