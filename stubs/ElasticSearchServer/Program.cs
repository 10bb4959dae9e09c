// Stands in for an Elasticsearch server started by hand: `dotnet run --project stubs/ElasticSearchServer -- --port 9200` (Ctrl+C stops it).
using System;
using Alvedor.Stubs.ElasticSearchServer;
using Microsoft.Extensions.Configuration;

IConfiguration config = new ConfigurationBuilder().AddEnvironmentVariables("ELASTIC_").AddCommandLine(args).Build();
var server = ElasticSearchServer.Start(config.GetValue("port", 9200));
Console.WriteLine($"Elasticsearch replacement listening on http://127.0.0.1:{server.Port} (documents in memory). Ctrl+C stops it.");

await server.WaitForShutdownAsync();
Console.WriteLine("Elasticsearch replacement stopped.");
