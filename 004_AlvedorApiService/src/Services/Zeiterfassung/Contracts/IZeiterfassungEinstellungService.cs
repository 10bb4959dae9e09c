/*
 * Declares one parameterless asynchronous load that returns DtoEinstellungen wrapped in a
 * DtoGrunddatenTransfer.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Zeiterfassung;

namespace Alvedor.Api.Service.Services.Zeiterfassung.Contracts
{
    public interface IZeiterfassungEinstellungService
    {
        Task<DtoGrunddatenTransfer<DtoEinstellungen>> LoadEinstellungenAsync();
    }
}
