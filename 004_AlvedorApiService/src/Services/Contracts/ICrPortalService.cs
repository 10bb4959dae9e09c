/*
 * Declares one async call returning a token as a string.
 */
namespace Alvedor.Api.Service.Services.Contracts
{
    public  interface ICrPortalService
    {
        Task<string> GetToken();
    }
}
