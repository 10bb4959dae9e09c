using Elastic.Transport.Products.Elasticsearch;

namespace Alvedor.ElasticSearch.Library;

public static class ResponseExtensions
{
    /// <summary>
    /// Gültige Antwort mit Erfolgs-Statuscode (2xx). Für Exists-Abfragen (HEAD, 404 = "nicht vorhanden")
    /// ist stattdessen <see cref="ElasticsearchResponse.IsValidResponse"/> zu prüfen.
    /// </summary>
    public static bool IsSuccess(this ElasticsearchResponse response) =>
        response.IsValidResponse && response.ApiCallDetails.HasSuccessfulStatusCode;
}
