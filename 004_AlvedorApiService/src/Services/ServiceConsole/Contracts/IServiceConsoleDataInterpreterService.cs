
/*
 * Declares an internal contract answering whether a service, named by its assembly name, is
 * heartbeating.
 */
namespace Alvedor.Api.Service.Services.ServiceConsole.Contracts;

internal interface IServiceConsoleDataInterpreterService
{
    Task<bool> IsHeartbeatingServiceAliveAsync(string serviceAssemblyName);
}
