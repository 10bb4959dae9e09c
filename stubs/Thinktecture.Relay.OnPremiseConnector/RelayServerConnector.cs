// Stand-in for Thinktecture.Relay.OnPremiseConnector's RelayServerConnector (not served; there is no relay server here):
// only the ctor, RelayedRequestHeader, RegisterOnPremiseTarget, ConnectAsync, Disconnect and Dispose as 006's Program calls them.
// It opens no connection.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Thinktecture.Relay.OnPremiseConnector;

/// <summary>
/// Verbindet lokale Ziele (on-premise targets) mit dem Relay-Server; hier gibt es keinen, daher bleibt die Verbindung aus.
/// </summary>
public class RelayServerConnector : IDisposable
{
    public RelayServerConnector(Assembly versionAssembly, string userName, string password, Uri relayServer, int requestTimeoutInSeconds)
    {
    }

    /// <summary>Name des Headers, mit dem weitergeleitete Anfragen gekennzeichnet werden.</summary>
    public string RelayedRequestHeader { get; set; }

    public void RegisterOnPremiseTarget(string key, Uri baseUri, bool followRedirects)
    {
    }

    /// <summary>Ohne Relay-Server gibt es nichts zu verbinden.</summary>
    public Task ConnectAsync() => Task.CompletedTask;

    public void Disconnect()
    {
    }

    public void Dispose()
    {
    }
}
