/*
 * Decides whether a service that writes heartbeat rows is still running. It reads the service's
 * most recent ServiceLog row and checks that the row's own heartbeat interval has not yet run out.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Services.ServiceConsole.Contracts;
using Alvedor.Api.Service.Security.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.ServiceConsole
{
    internal class ServiceConsoleDataInterpreterService : IServiceConsoleDataInterpreterService
    {
        private readonly ILogger<ServiceConsoleDataInterpreterService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IBenutzerContext _benutzerContext;

        public ServiceConsoleDataInterpreterService(IAlvedorContext ctx, ILogger<ServiceConsoleDataInterpreterService> logger, IBenutzerContext benutzerContext)
        {
            _ctx = ctx;
            _logger = logger;
            _benutzerContext = benutzerContext;
        }

        /// <summary>
        /// Überprüft auch den HeartbeatIntervall (nicht fix).
        /// </summary>
        public async Task<bool> IsHeartbeatingServiceAliveAsync(string serviceAssemblyName)
        {
            _logger.LogTrace("{Method} ({serviceAssemblyName})", nameof(IsHeartbeatingServiceAliveAsync), serviceAssemblyName);

            var services = _ctx.ServiceLog
                .Where(l => l.AssemblyName == serviceAssemblyName);

            // Narrows the rows to the current user's Mandant only when one is set. Otherwise rows
            // of every Mandant are considered.
            if (!string.IsNullOrEmpty(_benutzerContext.Mandant))
            {
                services = services.Where(l => l.ExecutingMandant == _benutzerContext.Mandant);
            }

            var latest = await services
                .Select(l => new { l.Timestamp, l.HeartBeatIntervalMinutes })
                .OrderByDescending(l => l.Timestamp)
                .FirstOrDefaultAsync();

            // No matching row, or no stored interval, means the service counts as not alive.
            if (latest == null || latest.HeartBeatIntervalMinutes == null)
            {
                return false;
            }

            var deadline = latest.Timestamp.AddMinutes(latest.HeartBeatIntervalMinutes.Value);
            var now = DateTime.Now;


            // Allows a 15-second grace period past the deadline. With timestamp 10:00 and interval
            // 5 the deadline is 10:05, so the check returns true at 10:05:10 and false at
            // 10:05:20.
            return now.AddSeconds(-15) < deadline;
        }
    }
}
