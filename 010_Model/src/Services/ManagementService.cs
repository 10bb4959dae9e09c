/*
 * Changes Elasticsearch security and cluster settings using the host, port and credentials given
 * to the constructor. Each public method builds a new client from those stored values through the
 * factory and sends one request. A failed response becomes an exception that carries the
 * transport's original exception. The watermark method checks its configuration first, so an
 * invalid combination is never sent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elastic.Clients.Elasticsearch;
using Elastic.Clients.Elasticsearch.Security;
using Elastic.Transport;
using Elastic.Transport.Products.Elasticsearch;
using Alvedor.ElasticSearch.Library.Factories;
using Alvedor.ElasticSearch.Library.Factories.Contracts;
using Alvedor.ElasticSearch.Library.Helper;
using Alvedor.ElasticSearch.Library.Model.Dto.Config;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Alvedor.ElasticSearch.Library.Model.Extensions;
using Alvedor.ElasticSearch.Library.Services.Contracts;

namespace Alvedor.ElasticSearch.Library.Services
{
    public class ManagementService : IManagementService
    {
        private readonly IElasticClientFactory _elasticClientFactory;

        /// <summary>
        /// Connection values are only stored. They are read again on every call, so one instance
        /// always talks to the same cluster as the same user.
        /// </summary>
        private readonly string _apiHostname;
        private readonly string _apiPort;
        private readonly string _elasticUsername;
        private readonly string _elasticPassword;


        public ManagementService(string apiHostname, string apiPort = "", string elasticUsername = "", string elasticPassword = "")
        {
            _apiHostname = apiHostname;
            _apiPort = apiPort;
            _elasticUsername = elasticUsername;
            _elasticPassword = elasticPassword;

            // The factory is created here rather than passed in, so every instance uses the
            // concrete ElasticClientFactory.
            _elasticClientFactory = new ElasticClientFactory();
        }


        /// <summary>
        /// Ändert das Passwort für einen gegebenen User.
        /// </summary>
        /// <param name="username">Username für den das Passwort geändert werden soll.</param>
        /// <param name="password">Neues Password, welches gesetzt werden soll.</param>
        public async Task ChangePasswordAsync(string username, string password)
        {
            var elasticClient =
                _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);

            ChangePasswordResponse response = await elasticClient.Security
                .ChangePasswordAsync(c => c.Username(username).Password(password))
                .ConfigureAwait(false);
            // If the transport recorded no original exception, the message and the inner exception
            // are both null, and the thrown Exception gets its default message.
            if (!response.IsSuccess())
                throw new Exception(response.ApiCallDetails.OriginalException?.Message,
                                    response.ApiCallDetails.OriginalException);
        }

        /// <summary>
        /// Ändert die Watermarks für die Disk-Überwachung.
        /// </summary>
        /// <param name="config">Konfigurationswerte.</param>
        public async Task ChangeDiskWatermarksAsync(DtoDiskWatermarkConfig config)
        {
            // Checks run only when the threshold is enabled. When it is disabled, the settings
            // string is sent without any check.
            if (config.ThresholdEnabled)
            {
                if (config.Watermarks == null)
                    throw new ArgumentNullException(nameof(config.Watermarks),
                                                    "Watermarks muessen gefuellt sein, wenn ThresholdEnabled true ist.");
                // The order must be low ≤ high ≤ flood: 85, 90, 95 passes, while 92, 90, 95
                // throws. For nullable numbers, a comparison with null is false, so a pair with a
                // missing value never trips this check.
                if (config.Watermarks.LowWatermark >
                    config.Watermarks.HighWatermark ||
                    config.Watermarks.LowWatermark >
                    config.Watermarks.FloodWatermark ||
                    config.Watermarks.HighWatermark >
                    config.Watermarks.FloodWatermark)
                {
                    throw new ArgumentException(
                        "Low-Watermark kann nicht hoeher sein, als High- oder Flood-Watermark.");
                }

                // Throws only when the values are partly set and the unit is not Percent. All
                // three set, or none set, passes with any unit. Only High given with a non-percent
                // unit throws.
                if ((config.Watermarks.LowWatermark == null ||
                     config.Watermarks.HighWatermark == null ||
                     config.Watermarks.FloodWatermark == null) &&
                    (config.Watermarks.LowWatermark != null ||
                     config.Watermarks.HighWatermark != null ||
                     config.Watermarks.FloodWatermark != null) &&
                    config.Watermarks.WatermarkUnit !=
                    WatermarkUnit.Percent)
                {
                    throw new ArgumentException(
                        "Wenn nicht alle Watermarks explizit angegeben oder weggelassen werden, muss die Einheit Prozent verwendet werden, da die Default-Werte Prozentangaben sind und keine unterschiedlichen Angaben zugelassen sind.");
                }
            }

            var elasticClient =
                _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);

            // The body goes as a raw string over the low-level transport, so its shape comes
            // entirely from GetWatermarkSettingsString.
            StringResponse response = await elasticClient.Transport.PutAsync<StringResponse>(
                    "/_cluster/settings",
                    PostData.String(config.GetWatermarkSettingsString()))
                .ConfigureAwait(false);

            // A StringResponse has no typed result, so success is judged by the HTTP status code
            // alone.
            if (!response.ApiCallDetails.HasSuccessfulStatusCode)
                throw new Exception(response.ApiCallDetails.OriginalException?.Message,
                                    response.ApiCallDetails.OriginalException);
        }
    }
}
