/*
 * Declares pushing an activity entity or an address entity to Elasticsearch; both return only a
 * Task, so no success flag reaches the caller.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IElasticSearchPushService
    {
        Task TryPushAktivitaetToElasticsearch(WflowAktivitaeten aktivitaet);
        Task TryPushAdresseToElasticsearch(AdrAdressen adresse);
    }
}
