namespace Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

/// <summary>
/// Vorgangssuche der Wartungsaufträge (WartungV1: WartAuftraege, WartungV2: RegieWartung); lädt Vorgänge über ihre Nummern (z. B. die Favoriten).
/// </summary>
internal interface IVorgangSucheWartungAuftragService : IVorgangLoadService
{
}
