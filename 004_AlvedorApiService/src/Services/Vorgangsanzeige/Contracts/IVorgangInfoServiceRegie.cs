namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

/// <summary>
/// Lädt die Vorgangsinfo eines Regieauftrags.
/// </summary>
internal interface IVorgangInfoServiceRegie : IVorgangInfoBase
{
}
