namespace Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts
{
    /// <summary>
    /// Aktivitätensuche direkt in der Datenbank (wenn ElasticSearch für Aktivitäten nicht aktiv ist).
    /// </summary>
    public interface IAktivitaetenSucheDirectSearchHelperService : IAktivitaetenSucheHelperService
    {
    }
}
