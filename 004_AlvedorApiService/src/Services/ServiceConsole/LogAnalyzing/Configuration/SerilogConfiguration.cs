namespace Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Configuration;

/// <summary>
/// Der Abschnitt "Serilog" der appsettings.json, soweit die Log-Auswertung ihn liest.
/// </summary>
internal class SerilogConfiguration
{
    public MinimumLevelConfiguration MinimumLevel { get; set; }
    /// <summary>
    /// Only each sink's Args are bound.
    /// </summary>
    public List<WriteToConfiguration> WriteTo { get; set; }

    internal class MinimumLevelConfiguration
    {
        /// <summary>
        /// Minimum level name as written in the configuration, e.g. "Information".
        /// </summary>
        public string Default { get; set; }
    }

    internal class WriteToConfiguration
    {
        public WriteToArgs Args { get; set; }
    }
}
