using Alvedor.Api.Service.Dto.ServiceConsole;

namespace Alvedor.Api.Service.Services.ServiceConsole.Contracts;

internal interface IServiceConsoleDataInterpreterService
{
    Task<bool> IsHeartbeatingServiceAliveAsync(string serviceAssemblyName);
}
