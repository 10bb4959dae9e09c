/*
 * Contract that loads an activity's Verknuepfungen either as one DtoVerknuepfungAktivitaet or as a
 * plain list of them.
 */
using Alvedor.Api.Service.Dto.Aktivitaeten;

namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    public interface IAktivitaetenServiceContextSql
    {
        Task<DtoVerknuepfungAktivitaet> GetVerknuepfungenAsync(int aktivitaetenId);

        Task<List<DtoVerknuepfungAktivitaet>> GetVerknuepfungenPlainAsync(int aktivitaetenId);
    }
}
