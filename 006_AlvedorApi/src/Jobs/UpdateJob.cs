/*
 * Each time it fires, starts the updater through IUpdateService, unless the DisableUpdate setting
 * is true; AlvedorJobManager fires it once after startup and again nightly.
 */
using System.Threading.Tasks;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Alvedor.Api.Svc.Jobs;

internal class UpdateJob : IJob
{
    private readonly ILogger<UpdateJob> _logger;
    private readonly IConfiguration _configuration;
    private readonly IUpdateService _updateService;

    public UpdateJob(ILogger<UpdateJob> logger, IConfiguration configuration, IUpdateService updateService)
    {
        _logger = logger;
        _configuration = configuration;
        _updateService = updateService;
    }

    public async Task Execute(IJobExecutionContext context)
    {
        // The @ in the template tells structured logging to destructure the context instead of
        // calling ToString on it.
        _logger.LogTrace("{Method} ({@context})", nameof(Execute), context);

        if (_configuration.GetValue("DisableUpdate", false))
        {
            _logger.LogWarning("Automatisches Update ist deaktiviert.");
            return;
        }

        await _updateService.StartUpdaterAsync();
    }
}
