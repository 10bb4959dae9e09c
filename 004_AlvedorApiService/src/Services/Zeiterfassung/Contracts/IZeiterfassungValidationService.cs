/*
 * Declares validation of Zeitmeldungen. ValidateSharedPropertiesAsync returns
 * DtoZeiterfassungInvalidateObjects, which is exactly the second argument of
 * SetReturnErrorsForInvalideZeitmeldungen. That makes the pair usable in sequence to turn invalid
 * entries into DtoZeiterfassungResults. The last step runs synchronously.
 */
using Alvedor.Api.Service.Dto.Zeiterfassung;

namespace Alvedor.Api.Service.Services.Zeiterfassung.Contracts
{
    public interface IZeiterfassungValidationService
    {
        Task<(DtoZeiterfassungResults, List<DtoZeitmeldung>)> ValidateZeitmeldungenAsync(
            IList<DtoZeitmeldung> zeitmeldungen
        );

        Task<DtoZeiterfassungInvalidateObjects> ValidateSharedPropertiesAsync(
            List<DtoZeitmeldung> zeitmeldungen,
            IEnumerable<int> personalnummern
        );

        DtoZeiterfassungResults SetReturnErrorsForInvalideZeitmeldungen(
            List<DtoZeitmeldung> ungueltigeZeitmeldungen, DtoZeiterfassungInvalidateObjects invalideObjects
        );
    }
}
