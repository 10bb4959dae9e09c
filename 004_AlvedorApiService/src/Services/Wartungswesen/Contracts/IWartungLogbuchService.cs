/*
 * Public contract that loads the Logbuch entries of an Anlage, saves one with an int result, and
 * deletes by id.
 */
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungLogbuchService
{
    Task<IEnumerable<DtoLogbuch>> LoadLogbuchAsync(string anlagenNr);

    Task<int> SaveLogbuchAsync(string anlagenNr, DtoLogbuch wartungsmessdatenbool);

    Task DeleteLogbuchAsync(int id);
}
