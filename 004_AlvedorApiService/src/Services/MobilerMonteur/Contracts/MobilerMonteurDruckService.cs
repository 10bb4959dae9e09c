/*
 * Prints a Montagebericht to a Stream, with archiving on by default.
 */
namespace Alvedor.Api.Service.Services.MobilerMonteur.Contracts
{
    public interface IMobilerMonteurDruckService
    {
        Task<Stream> PrintMontageberichtAsync(string formularname, string montageauftragNr, bool archivieren = true);
    }
}
