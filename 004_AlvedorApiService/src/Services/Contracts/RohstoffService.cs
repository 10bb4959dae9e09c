/*
 * Declares loading a default DelNotiz text asynchronously as a string.
 */
namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IRohstoffService
    {
        Task<string> LoadDefaultDelNotizAsync();
    }
}
