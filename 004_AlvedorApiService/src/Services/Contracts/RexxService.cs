/*
 * Declares one asynchronous call that returns the DtoRexxSetup object.
 */
using Alvedor.Api.Service.Dto;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IRexxService
    {
        Task<DtoRexxSetup> GetSetupAsync();
    }
}
