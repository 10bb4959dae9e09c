/*
 * Contract that loads activities for a set of ids, or one activity by id given the caller's
 * DtoRecht on activities they do not own.
 */
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts
{
    public interface IAktivitaetenverwaltungWartungService
    {
        Task<IEnumerable<DtoAktivitaet>> LoadAktivitaetenByIdsAsync(IEnumerable<int> aktivitaetenIds);

        Task<DtoAktivitaet> LoadAktivitaetByIdAsync(int aktivitaetenId, DtoRecht rechtAufNichtEigeneAktivitaeten);
    }
}
