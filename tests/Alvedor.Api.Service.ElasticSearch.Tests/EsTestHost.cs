using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Stubs.ElasticSearchServer;
using Alvedor.Tests.Shared;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.Api.Service.ElasticSearch.Tests;

/// <summary>
/// Der gemeinsame Testcontainer (tests/Shared/AlvedorTestHost.cs), dazu ein Elasticsearch-Ersatz (stubs/ElasticSearchServer) auf einem freien
/// Port. Wie im Programm: der Schalter <c>ElasticSearch=1</c> je Sektion in bnContrl.ini, Server/Port/Benutzer/Passwort aus den Grunddaten
/// (ElasticServer, ElasticPort, …). Aufrufe laufen als ADMIN.
/// </summary>
public sealed class EsTestHost : AlvedorTestHost, IAsyncDisposable
{
    /// <param name="elasticSektionen">Sektionen der bnContrl.ini mit <c>ElasticSearch=1</c>; alle anderen stehen auf 0.</param>
    public EsTestHost(params string[] elasticSektionen) : base(ini: string.Concat(new[] { "Adressverwaltung", "Aktivitätenmanagement", "Archiv", "Artikelauswahl" }
        .Select(sektion => $"[{sektion}]\r\nElasticSearch={(elasticSektionen.Contains(sektion) ? 1 : 0)}\r\n")))
    {
        // Port 0 lets the stub take a free port. The port actually used is then written into the
        // Grunddaten below, so the stub must start before the seed runs.
        Server = ElasticSearchServer.Start(0);
        // A constructor cannot await, so the seed is run synchronously. The program reads these
        // Grunddaten when it connects to Elasticsearch.
        SeedAsync(ctx => ctx.LogGrunddaten.AddRange(
            new LogGrunddaten { GrdFeld = "ElasticServer", GrdInhalt = "http://127.0.0.1" },
            new LogGrunddaten { GrdFeld = "ElasticPort", GrdInhalt = Server.Port.ToString() },
            new LogGrunddaten { GrdFeld = "ElasticUser", GrdInhalt = "elastic" },
            new LogGrunddaten { GrdFeld = "ElasticPassword", GrdInhalt = "geheim" })).GetAwaiter().GetResult();
    }

    public ElasticSearchServer Server { get; }

    public Task<T> RunAsync<TService, T>(Func<TService, Task<T>> action) => RunAsync("ADMIN", action);

    public Task RunAsync<TService>(Func<TService, Task> action) => RunAsync("ADMIN", action);

    /// <summary>Legt die erste Indexgeneration mit ihrem Alias an, wie der Indexierungsdienst es tut (über die Fabrik des Programms).</summary>
    public Task CreateIndexAsync(Index index) => RunAsync<IElasticSearchServiceFactory>(async factory =>
    {
        // The alias can only point at an index that already exists, so the index is created before
        // the alias.
        var indexService = await factory.CreateIndexServiceAsync();
        await indexService.CreateIndexAsync(index);
        await indexService.CreateOrUpdateAliasAsync(index);
    });

    public async ValueTask DisposeAsync()
    {
        await Server.StopAsync();
        Dispose();
    }
}
