/*
 * Contract that asynchronously loads a license and returns it as a string.
 */
namespace Alvedor.Api.Service.Security.LicenseConnect.Contracts
{
    public interface ILicenseAdapter
    {
        Task<string> LoadLicenseAsync();
    }
}
