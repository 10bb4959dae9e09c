/*
 * Maintains the article-sync index tables through IMobilerMonteurArtikelsyncIndexService. When
 * Firmen is empty or null, one RebuildIndexTablesAsync call in a fresh scope does the work.
 * Otherwise it clears the tables of every mandant and only then builds them for every mandant.
 * Each mandant gets its own scope, whose HTTP context carries the mandant as a query parameter and
 * an ADMIN user claim. A failure for one mandant is logged and the loop goes on with the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Shared.Contracts;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Alvedor.Api.Svc.Jobs;

internal class MobilerMonteurArtikelsyncIndexJob : IJob, IAlvedorMandatenAbhaenging
{
    private readonly ILogger<MobilerMonteurArtikelsyncIndexJob> _logger;
    /// <summary>
    /// Provides the root provider; each run creates its own scopes instead of receiving one through
    /// a Scope property.
    /// </summary>
    private readonly IAlvedorServiceProviderFactory _serviceProviderFactory;
    public List<string> Firmen { get; set; }

    public MobilerMonteurArtikelsyncIndexJob(ILogger<MobilerMonteurArtikelsyncIndexJob> logger, IAlvedorServiceProviderFactory serviceProviderFactory)
    {
        _logger = logger;
        _serviceProviderFactory = serviceProviderFactory;
    }

    public async Task Execute(IJobExecutionContext context)
    {
        _logger.LogTrace("{Method} ({context})", nameof(Execute), context);
        _logger.LogInformation("MobilerMonteurArtikelsyncIndexJob gestartet");

        // Null or empty Firmen means no mandant configuration, so a single rebuild runs without
        // setting up any HTTP context.
        if (Firmen == null || !Firmen.Any())
        {
            using var scope = _serviceProviderFactory.ServiceProvider.CreateScope();
            var artikelSyncService = scope.ServiceProvider.GetRequiredService<IMobilerMonteurArtikelsyncIndexService>();
            await artikelSyncService.RebuildIndexTablesAsync();
        }
        else
        {
            // All clearing ends before any building starts: for mandants A and B the order is
            // clear A, clear B, build A, build B.
            await ClearAllIndexTablesAsync();
            await BuildIndexTablesAsync();
        }

        _logger.LogInformation("MobilerMonteurArtikelsyncIndexJob abgeschlossen");
    }

    private async Task BuildIndexTablesAsync()
    {
        foreach (var firma in Firmen)
        {
            _logger.LogInformation($"Schreibe Indextabellen von Mandat {firma}");

            // A fresh scope per mandant, so the scoped index service is resolved again after this
            // mandant's context values are set.
            using var scope = _serviceProviderFactory.ServiceProvider.CreateScope();
            // With no IHttpContextAccessor registered, the mandant is skipped without a log entry.
            if (SetHttpContextAccessorValues(scope, firma) == false)
            {
                continue;
            }

            try
            {
                var artikelSyncService = scope.ServiceProvider.GetRequiredService<IMobilerMonteurArtikelsyncIndexService>();
                await artikelSyncService.BuildIndexTablesAsync();
            }
            catch (Exception e)
            {
                // Logged and swallowed so the other mandants still get built; this mandant's
                // tables stay as the clearing step left them.
                _logger.LogError(e, $"Konnte die ArtikelSync Index Tabelle fuer Mandant '{firma}' nicht aufbauen.");
            }
        }
    }

    private async Task ClearAllIndexTablesAsync()
    {
        foreach (var firma in Firmen)
        {
            _logger.LogInformation($"Vorloeschen der Indextabellen von Mandat {firma}");
            using var scope = _serviceProviderFactory.ServiceProvider.CreateScope();
            if (SetHttpContextAccessorValues(scope, firma) == false)
            {
                continue;
            }

            try
            {
                var artikelSyncService = scope.ServiceProvider.GetRequiredService<IMobilerMonteurArtikelsyncIndexService>();
                await artikelSyncService.ClearIndexTablesAsync();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Konnte die ArtikelSync Index Tabelle fuer Mandant '{firma}' nicht vorloeschen.");
            }
        }
    }

    /// <summary>
    /// Prepares a scope for one mandant and returns false only when no IHttpContextAccessor can be
    /// resolved.
    /// </summary>
    private bool SetHttpContextAccessorValues(IServiceScope scope, string firma)
    {
        var context = scope.ServiceProvider.GetService<IHttpContextAccessor>();
        if (context == null)
        {
            return false;
        }

        // HttpContext.Request.Query, the ContextResolver and so the connectionProvider are not available -> create a new instance 
        context.HttpContext ??= new DefaultHttpContext();

        // Query-Parameter mandant need to be within a HttpContext 
        context.HttpContext.Request.Query = new QueryCollection(new Dictionary<string, Microsoft.Extensions.Primitives.StringValues> { { "mandant", firma } });
        // Securitywert INDEX früher konnten wir die Userdaten abrufen, jetzt nicht mehr (dafür gibt es noch andere Tabellen ...)
        context.HttpContext.User = new System.Security.Claims.ClaimsPrincipal(new System.Security.Claims.ClaimsIdentity(new[] { new System.Security.Claims.Claim("benutzername", "ADMIN") }, "MobilerMonteurArtikelsyncIndexJob"));
        return true;
    }
}
