// Stands in for the central servers the service calls, which can't be reached here; every answer is built from the request:
// - relay targets of push and mail (POST /relay/{target}/api/push/SendNotification, /api/mail/SendMail): records the request
//   (bearer token and body) and accepts it; GET /relay/{target}/api/push or /api/mail returns what was recorded;
// - Azure-connect relay target (GET /relay/{target}/api/AzureConnect/GetAlvedorAzureConnection): a container URL on this server named after the target;
// - Keycloak / identity server token endpoint (POST /realms/{realm}/protocol/openid-connect/token, /connect/token): issues a token
//   for the client credentials (and user) it gets; missing ones give invalid_request;
// - load balancer app URL (GET /Relay/GetAppUrl?linkId=X): the link's address on this server;
// - update download server: PUT /{path} stores a file, GET /{path} serves it (404 if none was put).
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

namespace RelayTargets;

public static class RelayTargetsServer
{
    /// <summary>Startet den Ersatz auf http://127.0.0.1:{port} (0: freier Port, siehe app.Urls).</summary>
    public static WebApplication Start(int port)
    {
        var recorded = new ConcurrentDictionary<string, ConcurrentQueue<JsonObject>>();
        var files = new ConcurrentDictionary<string, byte[]>();

        var app = WebApplication.CreateBuilder().Build();
        app.Urls.Add($"http://127.0.0.1:{port}");

        app.MapPost("/relay/{target}/api/{service}/{action}", async (HttpRequest request, string target, string service) =>
        {
            var body = await new StreamReader(request.Body).ReadToEndAsync();
            recorded.GetOrAdd($"{target}/{service}", _ => new ConcurrentQueue<JsonObject>()).Enqueue(new JsonObject
            {
                ["authorization"] = request.Headers.Authorization.ToString(),
                ["body"] = JsonNode.Parse(body)
            });
            return Results.Json(new { Success = true, Fehlermeldungen = System.Array.Empty<object>() });
        });
        app.MapGet("/relay/{target}/api/{service}", (string target, string service)
            => Results.Json(recorded.TryGetValue($"{target}/{service}", out var list) ? list.ToArray() : []));
        app.MapGet("/relay/{target}/api/AzureConnect/GetAlvedorAzureConnection", (HttpRequest request, string target)
            => Results.Json($"{request.Scheme}://{request.Host}/blob/{target.ToLowerInvariant()}"));

        app.MapPost("/realms/{realm}/protocol/openid-connect/token", IssueToken);
        app.MapPost("/connect/token", IssueToken);

        app.MapGet("/Relay/GetAppUrl", (HttpRequest request, string linkId)
            => string.IsNullOrWhiteSpace(linkId) ? Results.NotFound() : Results.Text($"{request.Scheme}://{request.Host}/app/{linkId.ToLowerInvariant()}"));

        app.MapPut("/{**path}", async (HttpRequest request, string path) =>
        {
            using var content = new MemoryStream();
            await request.Body.CopyToAsync(content);
            files[path] = content.ToArray();
            return Results.Created($"/{path}", null);
        });
        app.MapGet("/{**path}", (string path) => files.TryGetValue(path, out var file) ? Results.Bytes(file) : Results.NotFound());

        app.Start();
        return app;
    }

    private static IResult IssueToken(HttpRequest request)
    {
        var form = request.Form.ToDictionary(f => f.Key, f => (string)f.Value);
        // Client-Daten im Formular oder als Basic-Authentifizierung ("client_id:client_secret", URL-kodiert)
        var basic = request.Headers.Authorization.ToString();
        if (!form.ContainsKey("client_id") && basic.StartsWith("Basic "))
        {
            form["client_id"] = System.Uri.UnescapeDataString(Encoding.UTF8.GetString(System.Convert.FromBase64String(basic[6..])).Split(':')[0]);
        }

        var required = form.GetValueOrDefault("grant_type") switch
        {
            "client_credentials" => new[] { "client_id" },
            "password" => new[] { "client_id", "username", "password" },
            _ => null
        };
        if (required == null || required.Any(key => string.IsNullOrEmpty(form.GetValueOrDefault(key))))
        {
            return Results.Json(new { error = required == null ? "unsupported_grant_type" : "invalid_request" }, statusCode: 400);
        }

        // Token (nicht signiert): wer es für welchen Scope bekommen hat
        var claims = new Dictionary<string, string> { ["client_id"] = form["client_id"], ["scope"] = form.GetValueOrDefault("scope"), ["sub"] = form.GetValueOrDefault("username") };
        var token = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(claims)));
        return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 300, scope = claims["scope"] });
    }
}
