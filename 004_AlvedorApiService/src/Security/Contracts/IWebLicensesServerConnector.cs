/*
 * Contract that asynchronously checks a program module name against a license key.
 */
namespace Alvedor.Api.Service.Security.Contracts
{
    public interface IWebLicensesServerConnector
    {
        Task<bool> IsExternalProgramModuleValidAsync(string licenseKey, string programModuleName);
    }
}
