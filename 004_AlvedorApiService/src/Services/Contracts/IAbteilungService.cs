/*
 * Declares department lookups as id option items, all or only active ones, plus the default
 * department id.
 */
using Alvedor.Api.Service.Contracts;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IAbteilungService
    {
        Task<IEnumerable<IOptionItem<int>>> LoadAbteilungenAsync();

        Task<IEnumerable<IOptionItem<int>>> LoadAktiveAbteilungenAsync();

        Task<int> LoadDefaultAbteilungAsync();
    }
}
