// Stands in for the REST front of an Elasticsearch server: only the routes 010's IndexService/SearchService call (index, alias, document, refresh, settings, stats, search, count), on 127.0.0.1.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Alvedor.Stubs.ElasticSearchServer;

/// <summary>Ein laufender Elasticsearch-Ersatz; Dokumente liegen nur im Speicher.</summary>
public sealed class ElasticSearchServer : IAsyncDisposable
{
    private readonly WebApplication _app;

    private ElasticSearchServer(WebApplication app, int port)
    {
        _app = app;
        Port = port;
    }

    /// <summary>Der Port auf 127.0.0.1, an dem der Server lauscht.</summary>
    public int Port { get; }

    /// <summary>Startet den Server auf 127.0.0.1; Port 0 wählt einen freien Port.</summary>
    public static ElasticSearchServer Start(int port = 9200)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
        builder.Services.AddRequestDecompression();
        var app = builder.Build();
        var store = new IndexStore();

        app.UseRequestDecompression();
        app.Use(async (context, next) =>
        {
            // Der Client (Elastic.Transport) prüft dieses Produkt-Kennzeichen bei jeder Antwort.
            context.Response.Headers["X-Elastic-Product"] = "Elasticsearch";
            try
            {
                await next(context);
            }
            catch (EsException e)
            {
                await WriteAsync(context, e.Status, e.Body);
            }
            catch (Exception e) when (e is InvalidOperationException or FormatException or System.Text.Json.JsonException)
            {
                // Eine Anfrage in einer Form, die der Ersatz nicht kennt: als Fehler melden, wie Elasticsearch es tut.
                var error = new EsException(400, "parsing_exception", e.Message);
                await WriteAsync(context, error.Status, error.Body);
            }
        });

        Map(app, "/{index}", "PUT", (s, r, _) => s.CreateIndex(r["index"]));
        Map(app, "/{index}", "GET", (s, r, _) => s.GetIndices(r["index"]));
        Map(app, "/{index}", "DELETE", (s, r, _) => s.DeleteIndices(r["index"]));
        Map(app, "/_alias/{name}", "GET", (s, r, _) => s.GetAlias(r["name"]));
        Map(app, "/_alias/{name}", "HEAD", (s, r, _) => s.GetAlias(r["name"]));
        Map(app, "/{index}/_alias/{name}", "PUT,POST", (s, r, _) => s.PutAlias(r["index"], r["name"]));
        Map(app, "/{index}/_alias/{name}", "DELETE", (s, r, _) => s.DeleteAlias(r["index"], r["name"]));
        Map(app, "/_aliases", "POST", (s, _, body) => s.UpdateAliases(body?.AsObject()));
        Map(app, "/{index}/_doc/{id}", "PUT,POST", (s, r, body) => s.IndexDocument(r["index"], r["id"], body?.AsObject()));
        Map(app, "/{index}/_refresh", "POST,GET", (s, r, _) => s.Refresh(r["index"]));
        Map(app, "/{index}/_settings", "GET", (s, r, _) => s.GetSettings(r["index"]));
        Map(app, "/{index}/_settings", "PUT", (s, r, body) => s.PutSettings(r["index"], body?.AsObject()));
        Map(app, "/{index}/_stats", "GET", (s, r, _) => s.Stats(r["index"]));
        Map(app, "/{index}/_search", "POST,GET", (s, r, body) => s.Search(r["index"], body?.AsObject()));
        Map(app, "/{index}/_count", "POST,GET", (s, r, body) => s.Count(r["index"], body?.AsObject()));
        app.MapFallback(context => throw new EsException(400, "illegal_argument_exception",
            $"no handler found for uri [{context.Request.Path}] and method [{context.Request.Method}]"));

        void Map(WebApplication web, string pattern, string methods, Func<IndexStore, RouteValueReader, JsonNode, JsonNode> handler) =>
            web.MapMethods(pattern, methods.Split(','), async context =>
            {
                var text = await new StreamReader(context.Request.Body).ReadToEndAsync().ConfigureAwait(false);
                var body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
                // Every handler that returns answers with status 200, so indexing a new document
                // gives 200 here. Elasticsearch instead answers 201 Created when a document is
                // new.
                await WriteAsync(context, 200, handler(store, new RouteValueReader(context), body));
            });

        app.StartAsync().GetAwaiter().GetResult();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        return new ElasticSearchServer(app, new Uri(address).Port);
    }

    /// <summary>Wartet auf Ctrl+C oder SIGTERM und hält den Server dann an.</summary>
    public async Task WaitForShutdownAsync()
    {
        await _app.WaitForShutdownAsync().ConfigureAwait(false);
        await StopAsync().ConfigureAwait(false);
    }

    /// <summary>Hält den Server an.</summary>
    public async Task StopAsync()
    {
        await _app.StopAsync().ConfigureAwait(false);
        await _app.DisposeAsync().ConfigureAwait(false);
    }

    public ValueTask DisposeAsync() => new(StopAsync());

    private static Task WriteAsync(HttpContext context, int status, JsonNode body)
    {
        context.Response.StatusCode = status;
        if (HttpMethods.IsHead(context.Request.Method) || body == null)
        {
            return Task.CompletedTask;
        }

        context.Response.ContentType = "application/json";
        return context.Response.WriteAsync(body.ToJsonString());
    }

    private readonly struct RouteValueReader(HttpContext context)
    {
        public string this[string name] => context.Request.RouteValues[name]?.ToString();
    }
}

/// <summary>Ein Fehler in der Form, in der Elasticsearch ihn meldet.</summary>
internal sealed class EsException(int status, string type, string reason) : Exception(reason)
{
    public int Status { get; } = status;

    public JsonNode Body { get; } = new JsonObject
    {
        ["error"] = new JsonObject
        {
            ["root_cause"] = new JsonArray(new JsonObject { ["type"] = type, ["reason"] = reason }),
            ["type"] = type,
            ["reason"] = reason
        },
        ["status"] = status
    };
}
