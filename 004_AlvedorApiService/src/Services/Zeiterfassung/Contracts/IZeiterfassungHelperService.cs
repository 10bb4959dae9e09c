/*
 * Internal contract that builds a MontJournMonteureStunden entity, not a DTO, from a headerId, one
 * DtoZeitmeldung and an int-to-int zuordnungenTaetigkeitKostenart dictionary.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.Dto.Zeiterfassung;

namespace Alvedor.Api.Service.Services.Zeiterfassung.Contracts
{
    internal interface IZeiterfassungHelperService
    {
        Task<MontJournMonteureStunden> CreateMontJournMonteureStundenEntityAsync(
            int headerId,
            DtoZeitmeldung zeitmeldung,
            IDictionary<int, int> zuordnungenTaetigkeitKostenart
        );
    }
}
