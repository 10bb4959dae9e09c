/*
 * Contract for asynchronously getting the password service version in use and creating a matching
 * password service.
 */
using Alvedor.Api.Service.Enums.Security;

namespace Alvedor.Api.Service.Security.Contracts
{
    public interface IPasswordServiceFactory
    {
        Task<PasswordServiceVersion> GetUsedServiceVersionAsync();
        Task<IPasswordService> CreatePasswordServiceAsync();
    }
}
