/*
 * Creates a client for a single node from a host name and an optional port. Source documents are
 * serialized with lower-case property names, and field names in requests are inferred in lower
 * case. Basic authentication is added only when a user name is given.
 */
using System;
using Elastic.Clients.Elasticsearch;
using Elastic.Clients.Elasticsearch.Serialization;
using Elastic.Transport;
using Alvedor.ElasticSearch.Library.Factories.Contracts;
using Alvedor.ElasticSearch.Library.Serialization;

namespace Alvedor.ElasticSearch.Library.Factories;

public class ElasticClientFactory : IElasticClientFactory
{
    public ElasticsearchClient CreateElasticClient(string apiHostname, string apiPort, string elasticUsername, string elasticPassword)
    {
        var uri = new UriBuilder(apiHostname);
        // An empty or non-numeric port keeps the port the UriBuilder derived from the host string,
        // while "9200" sets 9200.
        if (int.TryParse(apiPort, out var port))
            uri.Port = port;

        // Die Dokumentfelder im Index sind klein geschrieben (z.B. "adrnrges", "editdate", "mandanten").
        var settings = new ElasticsearchClientSettings(new SingleNodePool(uri.Uri),
                (_, s) => new DefaultSourceSerializer(s, o => o.PropertyNamingPolicy = new LowerCaseNamingPolicy()))
            .DefaultFieldNameInferrer(name => name.ToLower());

        if (!string.IsNullOrEmpty(elasticUsername))
            settings.Authentication(new BasicAuthentication(elasticUsername, elasticPassword));

        return new ElasticsearchClient(settings);
    }
}
