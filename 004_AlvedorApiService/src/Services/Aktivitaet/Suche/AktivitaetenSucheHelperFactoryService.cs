/*
 * Picks the activity search implementation when a helper is requested. If the Elasticsearch
 * factory reports activity search as active, the Elasticsearch helper is resolved from the service
 * provider; otherwise the direct-search helper is resolved. The flag is read on each
 * CreateSucheHelper call, so the choice is made per created helper.
 */
using Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;

namespace Alvedor.Api.Service.Services.Aktivitaet.Suche
{
    internal class AktivitaetenSucheHelperFactoryService : IAktivitaetenSucheHelperFactoryService
    {
        private readonly ILogger<AktivitaetenSucheHelperFactoryService> _logger;
        private readonly IElasticSearchServiceFactory _elasticSearchServiceFactory;
        private readonly IServiceProvider _serviceProvider;

        public AktivitaetenSucheHelperFactoryService(ILogger<AktivitaetenSucheHelperFactoryService> logger, IElasticSearchServiceFactory elasticSearchServiceFactory, IServiceProvider serviceProvider)
        {
            _logger = logger;
            _elasticSearchServiceFactory = elasticSearchServiceFactory;
            _serviceProvider = serviceProvider;
        }

        public IAktivitaetenSucheHelperService CreateSucheHelper()
        {
            _logger.LogTrace("{Method} ()", nameof(CreateSucheHelper));
            if (_elasticSearchServiceFactory.IsElasticSearchAktivitaetenAktiv)
            {
                return _serviceProvider.GetRequiredService<IAktivitaetenSucheElasticSearchHelperService>();
            }

            // GetRequiredService throws InvalidOperationException if the chosen helper interface
            // is not registered.
            return _serviceProvider.GetRequiredService<IAktivitaetenSucheDirectSearchHelperService>();
        }
    }
}
