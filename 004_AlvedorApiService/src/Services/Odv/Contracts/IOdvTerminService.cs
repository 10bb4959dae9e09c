/*
 * Declares the public contract for a DtoOdvTerminSetup and DtoOdvTermin entries, loaded singly by
 * int id or by projekt, personal and optional reference date.
 */
using Alvedor.Api.Service.Dto.Odv;

namespace Alvedor.Api.Service.Services.Odv.Contracts;

public interface IOdvTerminService
{
    Task<DtoOdvTerminSetup> GetSetupAsync();

    Task<DtoOdvTermin> LoadTerminAsync(int terminId);

    Task<IEnumerable<DtoOdvTermin>> LoadTermineAsync(string projektNr, string personalNr, DateTime? referenz);
}
