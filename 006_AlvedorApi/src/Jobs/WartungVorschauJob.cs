/*
 * Builds the Wartung preview through IWartungVorschauService. It runs only when
 * DisableWartungVorschau is false and the INI file at the BnContrlIniSettings path holds WartungV2
 * = 1 in its ALVEDOR section. When Firmen is empty or null, it builds once and lets exceptions
 * propagate. Otherwise it sets each mandant as the query parameter of the scope's HTTP context and
 * builds for each one, logging failures and carrying on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Service.Services.Wartungswesen.Vorschau.Contracts;
using Alvedor.Api.Shared.Contracts;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Alvedor.Api.Svc.Jobs;

internal class WartungVorschauJob : IAlvedorScopedJob, IAlvedorMandatenAbhaenging
{
    private readonly ILogger<WartungVorschauJob> _logger;
    private readonly IConfiguration _configuration;
    private readonly IIniHelper _iniHelper;
    private readonly BnContrlIniSettings _bnContrlIniSettings;
    private readonly IWartungVorschauService _wartungVorschauService;
    public IServiceScope Scope { get; set; }
    public List<string> Firmen { get; set; }

    public WartungVorschauJob(ILogger<WartungVorschauJob> logger, IConfiguration configuration, IIniHelper iniHelper, BnContrlIniSettings bnContrlIniSettings, IWartungVorschauService wartungVorschauService)
    {
        _logger = logger;
        _configuration = configuration;
        _iniHelper = iniHelper;
        _bnContrlIniSettings = bnContrlIniSettings;
        _wartungVorschauService = wartungVorschauService;
    }

    public async Task Execute(IJobExecutionContext context)
    {
        _logger.LogTrace("{Method} ({context})", nameof(Execute), context);

        if (_configuration.GetValue("DisableWartungVorschau", false))
        {
            _logger.LogInformation("Aufbau der Wartungswesen Vorschau ist deaktiviert.");
            return;
        }

        // Any value other than "1" stops the run.
        if (!string.Equals(_iniHelper.GetIniValue(_bnContrlIniSettings.Path, "ALVEDOR", "WartungV2"), "1", StringComparison.CurrentCultureIgnoreCase))
        {
            _logger.LogInformation("Wartungswesen V2 ist nicht aktiviert");
            return;
        }

        _logger.LogInformation("Wartungswesen V2 ist aktiviert");

        // execute once if no mandant configuration was set
        if (Firmen == null || !Firmen.Any())
        {
            await _wartungVorschauService.BuildVorschauAsync();
            return;
        }

        // execute once for each mandant
        foreach (var firma in Firmen)
        {
            // Resolved from the Scope set on the job; without an accessor the mandant is skipped
            // without a log entry.
            var httpContextAccessor = Scope.ServiceProvider.GetService<IHttpContextAccessor>();
            if (httpContextAccessor != null)
            {
                // Query-Parameter mandant are needed within a HttpContext 
                httpContextAccessor.HttpContext ??= new DefaultHttpContext();
                // The whole query is replaced before each build, so every build runs with only the
                // current mandant in the query.
                httpContextAccessor.HttpContext.Request.Query = new QueryCollection(new Dictionary<string, Microsoft.Extensions.Primitives.StringValues> { { "mandant", firma } });
                try
                {
                    await _wartungVorschauService.BuildVorschauAsync();
                }
                catch (Exception e)
                {
                    // Logged and swallowed so the remaining mandants still get their preview.
                    _logger.LogError(e, e.Message);
                }
            }
        }
    }
}
