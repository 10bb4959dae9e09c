/*
 * Declares the Lieferschein app contract: setup, a liveness check of a processing service, listing
 * and creating Bestellungen, loading their positions, and adding a Lieferschein. An internal
 * helper contract ensures and loads Vorgang data.
 */
using Alvedor.Api.Service.Dto.LieferscheinApp;

namespace Alvedor.Api.Service.Services.LieferscheinApp.Contracts
{
    public interface ILieferscheinService
    {
        Task<DtoLieferscheinAppSetup> GetSetupAsync();
        Task<bool> IsBnNetLieferscheinVerarbeitungServiceAliveAsync();
        
        Task<IEnumerable<DtoBestellung>> LoadBestellungenAsync(DtoFilterBestellung filter);
        Task<DtoBestellung> AddBestellungAsync(DtoBestellungAnlegen bestellDaten);
        Task<IEnumerable<DtoBestellPosition>> LoadBestellPositionenAsync(string bestellnummer);

        Task AddLieferscheinAsync(DtoLieferschein lieferscheinDaten);
    }

    internal interface IVorgangHelperService
    {
        Task EnsureVorgangAsync(DtoVorgang vorgang);
        Task<DtoVorgangDaten> LoadVorgangDatenAsync(DtoVorgang vorgang);
    }
}
