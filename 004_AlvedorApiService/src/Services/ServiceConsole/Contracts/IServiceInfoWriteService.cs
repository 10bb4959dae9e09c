/*
 * Declares the public contract that writes this service's information from an IConfiguration; the
 * heartbeat interval is a byte, so at most 255.
 */
using Microsoft.Extensions.Configuration;

namespace Alvedor.Api.Service.Services.ServiceConsole.Contracts;

public interface IServiceInfoWriteService
{
    Task WriteMyInformationAsync(byte heartBeatInterval, IConfiguration configuration);
}
