namespace Alvedor.Api.Model.Configuration.Contracts;

/// <summary>
/// Kennzeichnet eine Konfiguration, die nur im Wartungswesen V2 (WartungV2 an) angewendet wird.
/// </summary>
public interface IWartungV2
{
}
