/*
 * Validates the client version header text and reports the outcome as an enum value.
 */
using Alvedor.Api.Service.Enums;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IClientVersionHandlingService
    {
        ValidateVersionHeaderResult ValidateVersionHeaderInfos(string clientVersionText);
    }
}
