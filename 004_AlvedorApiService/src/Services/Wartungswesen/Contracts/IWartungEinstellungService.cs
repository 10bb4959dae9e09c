/*
 * Public settings contract. The DtoEinstellungen come wrapped in a DtoGrunddatenTransfer and are
 * saved against a long grunddatenId, which returns a long. Adresszuordnung, Logbuch and Messdaten
 * Arten each follow the same pattern: load, save all, delete by id.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungEinstellungService
{
    Task<DtoGrunddatenTransfer<DtoEinstellungen>> LoadEinstellungenAsync();

    Task<long> SaveEinstellungenAsync(long grunddatenId, DtoEinstellungen einstellungen);

    Task<IEnumerable<DtoAdresszuordnungArt>> LoadAdresszuordnungArtenAsync();

    Task SaveAdresszuordnungArtenAsync(IEnumerable<DtoAdresszuordnungArt> rollen);

    Task DeleteAdresszuordnungArtAsync(int id);

    Task<IEnumerable<DtoLogbuchArt>> LoadLogbuchArtenAsync();

    Task SaveLogbuchArtenAsync(IEnumerable<DtoLogbuchArt> arten);

    Task DeleteLogbuchArtAsync(int id);

    Task<IEnumerable<DtoMessdatenArt>> LoadMessdatenArtenAsync();

    Task SaveMessdatenArtenAsync(IEnumerable<DtoMessdatenArt> arten);

    Task DeleteMessdatenArtAsync(int id);
}
