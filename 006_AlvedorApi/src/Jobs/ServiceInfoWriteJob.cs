/*
 * Sends this service's information to the service console every 15 minutes through
 * IServiceInfoWriteService, unless DoNotTransmitDataForServiceConsole is true. When Firmen is
 * empty or null, it writes once and rethrows any failure. Otherwise it sets each mandant in turn
 * as the query parameter of the scope's HTTP context and stops after the first write that
 * succeeds. If every mandant fails, or none can be set, it throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Service.Services.ServiceConsole.Contracts;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Alvedor.Api.Svc.Jobs;

internal class ServiceInfoWriteJob : IAlvedorScopedJob, IAlvedorMandatenAbhaenging
{
    private readonly ILogger<ServiceInfoWriteJob> _logger;
    private readonly IConfiguration _configuration;
    private readonly IServiceInfoWriteService _serviceInfoWriteService;
    public IServiceScope Scope { get; set; }
    public List<string> Firmen { get; set; }
    /// <summary>
    /// Used by AlvedorJobManager for the trigger and passed here as 15, cast to a byte, to the
    /// write call.
    /// </summary>
    public static TimeSpan RepeatIntervall => TimeSpan.FromMinutes(15);

    public ServiceInfoWriteJob(ILogger<ServiceInfoWriteJob> logger, IConfiguration configuration, IServiceInfoWriteService serviceInfoWriteService)
    {
        _logger = logger;
        _configuration = configuration;
        _serviceInfoWriteService = serviceInfoWriteService;
    }

    public async Task Execute(IJobExecutionContext context)
    {
        _logger.LogTrace("{Method} ({context})", nameof(Execute), context);

        if (_configuration.GetValue("DoNotTransmitDataForServiceConsole", false))
        {
            _logger.LogWarning("ServiceConsole-Daten deaktiviert.");
            return;
        }

        // execute once if no mandant configuration was set
        if (Firmen == null || !Firmen.Any())
        {
            try
            {
                _logger.LogDebug("Start writing ServciceInfo");
                await _serviceInfoWriteService.WriteMyInformationAsync((byte) RepeatIntervall.TotalMinutes, _configuration);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
                if (e.InnerException != null)
                {
                    // The inner exception gets its own entry so its stack trace and message appear
                    // in the log too.
                    _logger.LogError(e.InnerException, $"Innerexception: {e.InnerException.Message}");
                }

                throw;
            }
            return;
        }

        // write data to service console for any mandant
        foreach (var firma in Firmen)
        {
            // Read from the Scope property on each pass, so Scope must be set before Execute runs.
            var httpContextAccessor = Scope.ServiceProvider.GetService<IHttpContextAccessor>();
            if (httpContextAccessor != null)
            {
                // Query-Parameter mandant are needed within a HttpContext 
                httpContextAccessor.HttpContext ??= new DefaultHttpContext();
                // Replaces the whole query collection, so the mandant parameter is the only one
                // left.
                httpContextAccessor.HttpContext.Request.Query = new QueryCollection(new Dictionary<string, Microsoft.Extensions.Primitives.StringValues> { { "mandant", firma } });

                try
                {
                    _logger.LogDebug("Start writing ServciceInfo for mandant {firma}", firma);
                    await _serviceInfoWriteService.WriteMyInformationAsync((byte) RepeatIntervall.TotalMinutes, _configuration);
                    // Returns after the first mandant that succeeds; later mandants in Firmen are
                    // not written.
                    return;
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message);
                    if (e.InnerException != null)
                    {
                        _logger.LogError(e.InnerException, $"Innerexception: {e.InnerException.Message}");
                    }
                }
            }
        }

        // Reached only when no mandant succeeded, including when no IHttpContextAccessor was
        // available.
        throw new Exception("Konnte ServiceConsole-Daten für keinen Mandanten schreiben!");
    }
}
