/*
 * An EF Core connection interceptor that reacts to a failed asynchronous connection by logging the
 * error and reopening the same connection up to five times with growing waits.
 * ConnectionFailedAsync passes the connection to RetryConnectionAsync. The first attempt that ends
 * without an exception yields true. If every attempt fails, the result is false, and the only
 * visible effect is a critical log entry.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Model
{
    internal class AlvedorConnectionInterceptor : DbConnectionInterceptor, IAlvedorConnectionInterceptor
    {
        /// <summary>
        /// The wait before each attempt is this value times the attempt number: 5, 10, 15, 20 and
        /// then 25 seconds, so 75 seconds in total before giving up.
        /// </summary>
        private static readonly TimeSpan BaseDelay = TimeSpan.FromSeconds(5.0);
        private const int MaxRetries = 5; // Maximale Anzahl an Wiederholungen
        private readonly ILogger<AlvedorConnectionInterceptor> _logger;

        public AlvedorConnectionInterceptor(ILogger<AlvedorConnectionInterceptor> logger)
        {
            _logger = logger;
        }

        public override async Task ConnectionFailedAsync(
            System.Data.Common.DbConnection connection,
            ConnectionErrorEventData eventData,
            CancellationToken cancellationToken = default)
        {
            _logger.LogTrace("{Method} ({connection}, {eventData}, {cancellationToken})", "ConnectionFailedAsync", connection, eventData, cancellationToken);
            _logger.LogWarning("Verbindungsfehler aufgetreten: {message}", eventData.Exception.Message);

            bool success = await RetryConnectionAsync(connection, cancellationToken);
            if (!success)
            {
                _logger.LogCritical("Maximale Anzahl an Wiederholungen erreicht. Verbindung konnte nicht hergestellt werden.");
            }
        }

        private async Task<bool> RetryConnectionAsync(System.Data.Common.DbConnection connection, CancellationToken cancellationToken)
        {
            _logger.LogTrace("{Method} ({connection}, {cancellationToken})", "RetryConnectionAsync", connection, cancellationToken);
            for (int attempt = 1; attempt <= MaxRetries; attempt++)
            {
                try
                {
                    _logger.LogInformation("Versuche, die Verbindung erneut herzustellen... Versuch {attempt}/{MaxRetries}", attempt, MaxRetries);

                    // Erhöhung der Wartezeit bei jedem Versuch
                    TimeSpan delay = BaseDelay * attempt;
                    _logger.LogDebug("Aktuelle Wartezeit bis zum nächsten Versuch: {delay}", delay);

                    // A cancelled token makes this throw at once, and the catch below logs it.
                    // Each later attempt then fails the same way without waiting, so the method
                    // quickly returns false.
                    await Task.Delay(delay, cancellationToken);

                    // OpenAsync is called only from Closed. Any other state counts as success
                    // without reopening.
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        await connection.OpenAsync(cancellationToken);
                    }

                    _logger.LogInformation("Verbindung erfolgreich wiederhergestellt!");
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.LogWarning("Erneuter Verbindungsversuch fehlgeschlagen: {message}", ex.Message);
                }
            }

            return false;
        }
    }
}
