namespace Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts
{
    /// <summary>
    /// Aktivitätensuche über ElasticSearch (wenn ElasticSearch für Aktivitäten aktiv ist).
    /// </summary>
    public interface IAktivitaetenSucheElasticSearchHelperService : IAktivitaetenSucheHelperService
    {
    }
}
