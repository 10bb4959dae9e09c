// Stand-in for the relay load balancer (`Relay/LinkConfig`, asked by 007's RelayConnectService): there is no relay
// server here. It answers GET /Relay/LinkConfig?linkId=X with the link's relay configuration, built from the link id
// and the address it was asked on; no link id gives 404. Start: dotnet run --project stubs/RelayLoadBalancer -- --port 5010
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var portArgument = Array.IndexOf(args, "--port");
var port = portArgument >= 0 ? int.Parse(args[portArgument + 1]) : 5010;

var app = WebApplication.CreateBuilder().Build();
app.Urls.Add($"http://127.0.0.1:{port}");

app.MapGet("/Relay/LinkConfig", (HttpRequest request, string linkId) =>
{
    if (string.IsNullOrWhiteSpace(linkId))
    {
        return Results.NotFound();
    }

    var origin = $"{request.Scheme}://{request.Host}";
    return Results.Json(new
    {
        AuthorityUrl = origin,
        RelayUrl = $"{origin}/relay/{linkId.ToLowerInvariant()}",
        ApplicationHosts = new[] { request.Host.Host }
    });
});

app.Run();
