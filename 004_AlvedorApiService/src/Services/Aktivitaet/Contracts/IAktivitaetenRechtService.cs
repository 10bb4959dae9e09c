/*
 * Contract for activity permission checks. It covers delegating activities away from a previous
 * owner, writing activities the user does not own, requiring a minimum RechtLevel for an Art, and
 * loading Art rights keyed by int id.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    public interface IAktivitaetenRechtService
    {
        Task EnsureAktivitaetenWegDelegierenAsync(string vorherigerEigentuemer);

        Task EnsureAktivitaetenNichtEigeneSchreibenAsync(string aktuellenEigentuemer);

        Task EnsureAktivitaetArtAsync(int? artId, RechtLevel mindestLevel);

        Task<Dictionary<int, RechtLevel>> LoadAllAktivitaetenArtRechteAsync();
    }
}
