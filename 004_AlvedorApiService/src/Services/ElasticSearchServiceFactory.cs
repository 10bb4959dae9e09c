/*
 * Builds Elasticsearch search and index services and reports which application areas have
 * Elasticsearch switched on. Each area flag comes from the ElasticSearch key in the matching
 * section of bnContrl.ini, located in the PathBnWin directory. Server, port and credentials come
 * from the LogGrunddaten table of the injected context. Every flag access reads the ini file
 * again. Every Create call queries the table again and binds the new service to the current user's
 * Mandant.
 */
using Alvedor.Api.Shared.Exceptions.Configuration;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.ElasticSearch.Library.Services;
using Alvedor.ElasticSearch.Library.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Shared.Contracts;

namespace Alvedor.Api.Service.Services
{
    internal class ElasticSearchServiceFactory : IElasticSearchServiceFactory
    {
        private readonly ILogger<ElasticSearchServiceFactory> _logger;
        private readonly IBenutzerContext _benutzerContext;
        private readonly IConfiguration _configuration;
        private readonly IIniHelper _iniHelper;
        private readonly IAlvedorContext _ctx;

        public ElasticSearchServiceFactory(
            ILogger<ElasticSearchServiceFactory> logger,
            IBenutzerContext benutzerContext,
            IConfiguration configuration,
            IIniHelper iniHelper,
            IAlvedorContext ctx)
        {
            _logger = logger;
            _benutzerContext = benutzerContext;
            _configuration = configuration;
            _iniHelper = iniHelper;
            _ctx = ctx;
        }

        /// <summary>
        /// The four flags differ only in the ini section they read.
        /// </summary>
        public bool IsElasticSearchAdressenAktiv => LoadBnContrlIniEintrag("Adressverwaltung");

        public bool IsElasticSearchAktivitaetenAktiv => LoadBnContrlIniEintrag("Aktivitätenmanagement");

        public bool IsElasticSearchArchivAktiv => LoadBnContrlIniEintrag("Archiv");

        public bool IsElasticSearchArtikelAktiv => LoadBnContrlIniEintrag("Artikelauswahl");

        public async Task<ISearchService> CreateSearchServiceAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(CreateSearchServiceAsync));

            (string server, string port, string username, string password) = await LoadElasticSearchConfigurationAsync();

            return new SearchService(
                  server,
                  port,
                  username,
                  password,
                  _benutzerContext.Mandant);
        }

        public async Task<IIndexService> CreateIndexServiceAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(CreateIndexServiceAsync));

            (string server, string port, string username, string password) = await LoadElasticSearchConfigurationAsync();

            return new IndexService(
                  server,
                  port,
                  username,
                  password,
                  _benutzerContext.Mandant);
        }

        private bool LoadBnContrlIniEintrag(string sektion)
        {
            _logger.LogTrace("{Method} ({sektion})", nameof(LoadBnContrlIniEintrag), sektion);
            // GetValue returns null when PathBnWin is not configured, and Path.Combine then throws
            // ArgumentNullException.
            string bnContrl = Path.Combine(_configuration.GetValue<string>("PathBnWin"), "bnContrl.ini");
            var elasticSearchKey = _iniHelper.GetIniValue(bnContrl, sektion, "ElasticSearch");
            // Only the exact value "1" enables an area. "0", "true", an empty value or a null
            // result all give false.
            return string.Equals(elasticSearchKey, "1", StringComparison.CurrentCulture);
        }

        private async Task<(string server, string port, string username, string password)> LoadElasticSearchConfigurationAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadElasticSearchConfigurationAsync));

            string[] grdKeys = new[] { "ElasticServer", "ElasticPort", "ElasticUser", "ElasticPassword" };
            // Only the four known keys are loaded. ToDictionaryAsync throws if the table holds the
            // same GrdFeld more than once.
            var dictGrunddatenFromDb = await _ctx.LogGrunddaten
                .Where(g => grdKeys.Contains(g.GrdFeld))
                .ToDictionaryAsync(g => g.GrdFeld, g => g.GrdInhalt);

            // The server entry is the only required one; without it, neither service can be
            // created.
            if (!dictGrunddatenFromDb.ContainsKey("ElasticServer"))
            {
                throw new AlvedorServerConfigurationException("Es wurden keine Konfigurationseinstellung für den ElasticSearch-Server gefunden.");
            }

            // A missing port, user or password becomes an empty string, so the services receive
            // empty values instead of null.
            var port = dictGrunddatenFromDb.TryGetValue("ElasticPort", out var portVal) ? portVal : string.Empty;

            var username = dictGrunddatenFromDb.TryGetValue("ElasticUser", out var usernameVal) ? usernameVal : string.Empty;

            var password = dictGrunddatenFromDb.TryGetValue("ElasticPassword", out var passwordVal) ? passwordVal : string.Empty;

            return (dictGrunddatenFromDb["ElasticServer"], port, username, password);
        }
    }
}
