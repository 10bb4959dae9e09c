namespace Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

/// <summary>
/// Vorgangssuche der Regieaufträge; lädt Vorgänge über ihre Nummern (z. B. die Favoriten).
/// </summary>
internal interface IVorgangSucheRegieService : IVorgangLoadService
{
}
