/*
 * Contract for activity management settings: loading them wrapped in DtoGrunddatenTransfer, saving
 * them under a grunddaten id and getting a long back, and reading the default Wiedervorlage time
 * of day.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts
{
    public interface IAktivitaetenverwaltungEinstellungService
    {
        Task<DtoGrunddatenTransfer<DtoEinstellungen>> LoadEinstellungenAsync();

        Task<long> SaveEinstellungenAsync(long grunddatenId, DtoEinstellungen einstellungen);

        Task<TimeSpan> GetDefaultWiedervorlageUhrzeitAsync();
    }
}
