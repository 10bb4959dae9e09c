/*
 * Contract for archive settings: loading them wrapped in DtoGrunddatenTransfer, saving them under
 * a grunddaten id, and resetting them with a speichern flag.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Archiv;

namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    public interface IArchivEinstellungService
    {
        Task<DtoGrunddatenTransfer<DtoArchivEinstellungen>> LoadEinstellungenAsync();

        Task<long> SaveEinstellungenAsync(long grunddatenId, DtoArchivEinstellungen einstellungen);

        Task<DtoGrunddatenTransfer<DtoArchivEinstellungen>> ResetEinstellungen(bool speichern);
    }
}
