/*
 * Holds service startup until the Sys-family database can be opened, probing it with a new
 * SqlConnection each round. WaitForGrunddatenDb loops on the private probe and pauses between
 * attempts. On each failed attempt it invokes the caller's callback so the host can extend its
 * startup window. It throws a TimeoutException once the retry count is used up. The probe turns
 * every failure into false, so the loop only sees available or not available.
 */
using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services;

/// <inheritdoc />
public class DbAvailabilityService
    : IDbAvailabilityService
{
    private readonly IDbConnectionStringHelper _dbConnectionStringHelper;
    private readonly ILogger<DbAvailabilityService> _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="DbAvailabilityService"/> class.
    /// </summary>
    /// <param name="dbConnectionStringHelper">The dependency injected <see langword="interface"/> for the <see cref="IDbConnectionStringHelper"/></param>
    /// <param name="logger">The dependency injected <see langword="interface"/> for the <see cref="ILogger{DbAvailabilityService}"/></param>
    public DbAvailabilityService(
        IDbConnectionStringHelper dbConnectionStringHelper,
        ILogger<DbAvailabilityService> logger)
    {
        _dbConnectionStringHelper = dbConnectionStringHelper;
        _logger = logger;
    }

    /// <inheritdoc />
    public void WaitForGrunddatenDb(int tries, int pauseSeconds, Action requestAdditionalServiceStartupTime)
    {
        _logger.LogTrace("{Method} ({tries}, {pause})", nameof(WaitForGrunddatenDb), tries, pauseSeconds);

        // Zero or negative tries skips waiting entirely, and startup continues without checking
        // the database.
        if (tries <= 0)
        {
            _logger.LogWarning("Waiting for Db is disabled by Config.");
            return;
        }

        var backup = tries;

        // Runs synchronously: the async probe and the delay are blocked on with
        // GetAwaiter().GetResult(), so the calling thread is held for the whole wait.
        while (!IsGrunddatenDbAvailableAsync().GetAwaiter().GetResult())
        {
            _logger.LogInformation($"Waiting for SQL Server for {pauseSeconds}s. {tries} of {backup} tries left.");
            requestAdditionalServiceStartupTime?.Invoke();
            Task.Delay(pauseSeconds * 1000).GetAwaiter().GetResult();

            // The counter is compared after the pause and before it is decremented. With tries =
            // 2, the probe fails with 2, 1 and 0 tries left. On that third failure 0 <= 0 holds,
            // and the exception is thrown after three pauses.
            if (tries-- <= 0)
            {
                throw new TimeoutException(
                    "Error while waiting for SQL Server - sorry this might have taken too long");
            }
        }
    }

    private async Task<bool> IsGrunddatenDbAvailableAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(IsGrunddatenDbAvailableAsync));
        bool result = false;

        try
        {
            var grunddatenDb = _dbConnectionStringHelper.GetDatenbankPfadForDbFamily(DatabaseFamily.Sys);
            string connectionString = _dbConnectionStringHelper.BuildStandardSqlConnectionString(grunddatenDb);

            await using var grunddatenConnection = new SqlConnection();
            grunddatenConnection.ConnectionString = connectionString;

            await grunddatenConnection.OpenAsync();
            if (grunddatenConnection.State == ConnectionState.Open)
            {
                _logger.LogDebug("Grunddaten database could be opened successfully.");
                result = true;
            }

            await grunddatenConnection.CloseAsync();
        }
        catch (Exception ex)
        {
            // Any exception, including a failure to resolve the database path or to build the
            // connection string, is logged and reported as unavailable, so the wait loop retries.
            _logger.LogWarning(ex, "Grunddaten database is not available yet.");
        }

        return result;
    }
}
