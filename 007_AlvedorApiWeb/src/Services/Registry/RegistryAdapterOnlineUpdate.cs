/*
 * Sets the inherited Subkey to the online-update settings path; Get lookups are supplied by the
 * base RegistryAdapter.
 */
using Alvedor.Api.Web.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Web.Services.Registry;

public class RegistryAdapterOnlineUpdate : RegistryAdapter, IRegistryAdapterOnlineUpdate
{
    public RegistryAdapterOnlineUpdate(ILogger<RegistryAdapterOnlineUpdate> logger) : base(logger)
    {
        Subkey = @"Software\VB and VBA Program Settings\ALVEDOR Bauhandwerk 2000\OnlineUpdate";
    }
}
