namespace Alvedor.Api.Model;

/// <summary>
/// Schalter Wartungswesen V2 (aus den Optionen von AddAlvedorModel); wählt die IWartungV1/IWartungV2-Konfigurationen.
/// </summary>
internal class WartungServiceV2 : IWartungServiceV2
{
    /// <summary>
    /// When left unset this is false, so the V1 configurations apply unless the options set it.
    /// </summary>
    public bool WartungV2 { get; set; }
}
