/*
 * Declares the public contract for Projektampel settings wrapped in DtoGrunddatenTransfer: loading
 * them, saving them under a grunddatenId for a long result, and resetting them per
 * FiltereinstellungArt.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Projektampel;
using Alvedor.Api.Service.Enums.ProjektampelEinstellungen;

namespace Alvedor.Api.Service.Services.Projektampel.Contracts;

public interface IProjektampelEinstellungService
{
    Task<DtoGrunddatenTransfer<DtoEinstellungen>> LoadEinstellungenAsync();

    Task<long> SaveEinstellungenAsync(long grunddatenId, DtoEinstellungen einstellungen);

    Task<DtoGrunddatenTransfer<DtoEinstellungen>> ResetEinstellungen(FiltereinstellungArt filtereinstellung, bool speichern);
}
