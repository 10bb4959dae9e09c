/*
 * Declares the public contract of Termin permission checks, three taking no argument and one
 * taking a terminAnlageBenutzerKuerzel.
 */
namespace Alvedor.Api.Service.Services.Termin.Contracts;

public interface ITerminRechtService
{
    Task<bool> AllowTerminLesenPersonalBenutzerAsync();

    Task<bool> AllowTerminSchreibenPersonalBenutzerAsync();

    Task<bool> AllowTerminLoeschenPersonalBenutzerAsync();

    public Task<bool> IsTerminAendernAllowedAsync(string terminAnlageBenutzerKuerzel);
}
