namespace Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Configuration;

/// <summary>
/// Argumente einer Serilog-Senke ("WriteTo": [{ "Args": { … } }]); Namen wie in der appsettings.json.
/// </summary>
internal class WriteToArgs
{
    /// <summary>
    /// File path of the sink as given in the configuration.
    /// </summary>
    public string path { get; set; }
    /// <summary>
    /// Null or empty means the default file template applies.
    /// </summary>
    public string outputTemplate { get; set; }
}
