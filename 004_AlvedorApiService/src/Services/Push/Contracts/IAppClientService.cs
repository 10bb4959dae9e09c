/*
 * Declares the public contract that returns an AppClientId synchronously, taking no arguments.
 */
using Alvedor.Api.Model.Values.Push;

namespace Alvedor.Api.Service.Services.Push.Contracts;

public interface IAppClientService
{
    AppClientId GetAppClientId();
}
