/*
 * Declares three asynchronous Softwarepflege Wartungsauftrag operations: loading them through a
 * print filter, counting how many are creatable for a filter, and creating them, which yields a
 * sequence of DtoDataSavedResult<string, string>.
 */
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts
{
    public interface IWartungsAuftragDruckService
    {
        Task<IEnumerable<DtoAuftrag>> LoadSoftwarepflegeWartungsauftraegeAsync(DtoSoftwarepflegeDruckFilter druckFilter);

        Task<int> CountCreatableSoftwarepflegeWartungsauftraegeAsync(DtoSoftwarepflegeAuftraegeErzeugenFilter filter);

        Task<IEnumerable<DtoDataSavedResult<string, string>>> CreateSoftwarepflegeWartungsauftraegeAsync(
            DtoSoftwarepflegeAuftraegeErzeugenInfos dtoSoftwarepflegeAuftragErzeugenInfos
        );
    }
}
