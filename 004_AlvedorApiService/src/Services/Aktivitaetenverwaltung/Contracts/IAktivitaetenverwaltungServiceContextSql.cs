/*
 * Loads the links of one activity, given its id, as a single result object.
 */
using Alvedor.Api.Service.Dto.Aktivitaeten;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts
{
    public interface IAktivitaetenverwaltungServiceContextSql
    {
        Task<DtoVerknuepfungAktivitaet> GetVerknuepfungenAsync(int aktivitaetenId);
    }
}
