namespace Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

/// <summary>
/// Vorgangssuche der Wartungsanlagen (WartungV1: WartAnlagen, WartungV2: WartungAnlage); lädt Vorgänge über ihre Nummern (z. B. die Favoriten).
/// </summary>
internal interface IVorgangSucheWartungAnlageService : IVorgangLoadService
{
}
