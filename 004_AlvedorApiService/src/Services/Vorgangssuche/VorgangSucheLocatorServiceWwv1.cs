/*
 * Chooses which registered search service answers a search request in the Wwv1 variant, going by
 * the request's lookup type. Maintenance order and contract requests go to their own service
 * types. All three asset kinds share a single asset service. Address searches go to either the
 * Elasticsearch-backed service or the plain one, depending on a factory flag. Any other type goes
 * to the first service whose Type list contains it, and a request with no matching service raises
 * an argument exception naming the lookup type.
 */
using System.Collections.Generic;
using System.Linq;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    internal class VorgangSucheLocatorServiceWwv1 : VorgangSucheLocatorService
    {
        /// <summary>
        /// Used only to read the address flag on each lookup; it is not cached in the constructor.
        /// </summary>
        private readonly IElasticSearchServiceFactory _elasticSearchServiceFactory;

        public VorgangSucheLocatorServiceWwv1(ILogger<VorgangSucheLocatorService> logger, IEnumerable<IVorgangSucheService> services, IElasticSearchServiceFactory elasticSearchServiceFactory) : base(logger, services)
        {
            _elasticSearchServiceFactory = elasticSearchServiceFactory;
        }

        protected override IVorgangSucheService ErmittleZustaendigerService(DtoVorgangSucheBase suche)
        {
            // Services are matched by exact runtime type, so a subclass of a named service does
            // not match, and FirstOrDefault picks the first one registered if a type appears
            // twice.
            return suche.LookupType switch
            {
                LookupType.Wartungsauftrag => Services.FirstOrDefault(s => s.GetType() == typeof(VorgangSucheWartungAuftragService)),
                LookupType.Wartungsvertrag => Services.FirstOrDefault(s => s.GetType() == typeof(VorgangSucheWartungVertragService)),
                LookupType.Wartungsanlage => Services.FirstOrDefault(s => s.GetType() == typeof(VorgangSucheWartungAnlageService)),
                LookupType.Wartungsgruppenanlage => Services.FirstOrDefault(s => s.GetType() == typeof(VorgangSucheWartungAnlageService)),
                LookupType.Wartungsrahmenanlage => Services.FirstOrDefault(s => s.GetType() == typeof(VorgangSucheWartungAnlageService)),
                LookupType.Adresse => _elasticSearchServiceFactory.IsElasticSearchAdressenAktiv ? Services.FirstOrDefault(s => s.GetType() == typeof(VorgangSucheAdresseElasticSearchService)) : Services.FirstOrDefault(s => s.GetType() == typeof(VorgangSucheAdresseService)),
                _ => Services.FirstOrDefault(s => s.Type.Any(t => t == suche.LookupType))
            } ?? throw new AlvedorArgumentException($"Such-Bereich \"{suche.LookupType}\" ist nicht definiert.", nameof(suche.LookupType));
        }
    }
}
