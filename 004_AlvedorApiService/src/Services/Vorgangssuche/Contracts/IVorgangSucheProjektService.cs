namespace Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

/// <summary>
/// Vorgangssuche der Projekte; lädt Vorgänge über ihre Nummern (z. B. die Favoriten).
/// </summary>
internal interface IVorgangSucheProjektService : IVorgangLoadService
{
}
