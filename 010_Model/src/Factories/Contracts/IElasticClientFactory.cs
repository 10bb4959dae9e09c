using Elastic.Clients.Elasticsearch;

namespace Alvedor.ElasticSearch.Library.Factories.Contracts;

public interface IElasticClientFactory
{
    /// <summary>Erzeugt einen Elastic-Client für den angegebenen Server (Port und Benutzer optional).</summary>
    ElasticsearchClient CreateElasticClient(string apiHostname, string apiPort, string elasticUsername, string elasticPassword);
}
