namespace Alvedor.Api.Service.Dto.Vorgangsanzeige;

/// <summary>
/// Internal and init-only. WartungV2 is false unless set when the instance is created.
/// </summary>
internal class DtoVorgangInfoOptions
{
    /// <summary>
    /// Das i-Symbol soll in der Lieferadresse beim Wartungsauftrag und Anlagendaten bei Wartungsvertrag/Anlage angezeigt werden
    /// </summary>
    public bool WartungV2 { get; init; }
}
