/*
 * Contract that saves a DtoAktivitaetParameter set of properties for the activity with the given
 * id.
 */
using Alvedor.Api.Service.Dto.Aktivitaeten;

namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    public interface IAktivitaetenPropertiesService
    {
        Task SaveAktivitaetPropertiesAsync(int aktivitaetId, DtoAktivitaetParameter aktivitaetParameter);
    }
}
