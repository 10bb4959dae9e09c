using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvedor.Identity.Storage.Database;
using Alvedor.Identity.Storage.Database.Contracts;
using Alvedor.Tests.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Connect.Tests;

/// <summary>
/// Der gemeinsame Testcontainer (tests/Shared/AlvedorTestHost.cs); Lizenzserver und zentrale Ziele zeigen auf die Ersatzserver,
/// der Identity-Speicher (im Programm registriert ihn 009) hat eine eigene leere SQLite-Datenbank. Aufrufe laufen ohne HttpContext.
/// </summary>
public sealed class ConnectTestHost(ConnectServers servers, string pushTarget = "alvedor-pushsrv") : AlvedorTestHost(
    settings: new Dictionary<string, string>
    {
        ["CentralTargets:AlvedorPush"] = pushTarget,
        ["CentralTargets:PushUrlTemplate"] = servers.RelayUrl + "relay/{0}/api/push/SendNotification",
        ["CentralTargets:KeycloakTokenUrl"] = servers.RelayUrl + "realms/alvedor-prod/protocol/openid-connect/token",
        ["CentralTargets:OnlineUpdateUrl"] = servers.RelayUrl,
        ["Keycloak:ClientId"] = "alvedor-backend",
        ["Relay:LinkConfigUrl"] = servers.RelayUrl + "Relay/LinkConfig"
    },
    license: settings =>
    {
        settings.ServerPort = servers.LicenseServerPort;
        settings.DiscoveryPort = servers.DiscoveryPort;
    },
    replace: services => services.AddDbContext<IPersistedGrantDbContext, PersistedGrantDbContext>(options => options.UseSqlite("DataSource=:memory:")))
{
    // Passes null for the base overload's first parameter, so callers only supply the action.
    public Task<T> RunAsync<TService, T>(Func<TService, Task<T>> action) => RunAsync(null, action);
}
