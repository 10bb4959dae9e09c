namespace Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

/// <summary>
/// Vorgangssuche der Wartungsrahmenanlagen; lädt Vorgänge über ihre Nummern (z. B. die Favoriten).
/// </summary>
internal interface IVorgangSucheWartungRahmenAnlageService : IVorgangLoadService
{
}
