namespace Alvedor.Api.Model.Configuration.Contracts;

/// <summary>
/// Kennzeichnet eine Konfiguration, die nur im alten Wartungswesen (WartungV2 aus) angewendet wird.
/// </summary>
public interface IWartungV1
{
}
