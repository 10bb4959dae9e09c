namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

/// <summary>
/// Lädt die Vorgangsinfo eines Wartungsvorgangs (WartungV1 oder WartungV2).
/// </summary>
internal interface IVorgangInfoServiceWartung : IVorgangInfoBase
{
}
