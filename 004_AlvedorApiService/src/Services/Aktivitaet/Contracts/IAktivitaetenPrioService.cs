/*
 * Contract for activity priorities: resolving a Bezeichnung by priority id, building a combined
 * string synchronously from priority and Bezeichnung, and ensure checks for a nullable id.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Service.Dto;

namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    public interface IAktivitaetenPrioService
    {
        Task<string> GetBezeichnungByPrioId(int? prioId);

        string BuildPrioBezeichnung(int? prioritaet, string bezeichnung);

        Task EnsurePrioritaetAsync(DtoValue<int?> prioritaetId);

        Task EnsurePrioritaetAsync(int? prioritaetId);
    }
}
