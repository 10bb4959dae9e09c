namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

/// <summary>
/// Lädt die Vorgangsinfo eines Projekts.
/// </summary>
internal interface IVorgangInfoServiceProjekt : IVorgangInfoBase
{
}
