namespace Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

/// <summary>
/// Vorgangssuche der Bestellungen; lädt Vorgänge über ihre Nummern (z. B. die Favoriten).
/// </summary>
internal interface IVorgangSucheBestellService : IVorgangLoadService
{
}
