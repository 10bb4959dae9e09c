/*
 * Gives Quartz the one injected UpdateJob instance on every trigger firing instead of building a
 * new job each time, so runs share that object and its dependencies; ReturnJob only logs and
 * disposes nothing.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Spi;

namespace Alvedor.Api.Svc.Updatejob
{
    internal class UpdateJobFactory : IJobFactory
    {
        private readonly ILogger<UpdateJobFactory> _logger;
        private readonly UpdateJob _updateJob;

        public UpdateJobFactory(ILogger<UpdateJobFactory> logger, UpdateJob updateJob)
        {
            _logger = logger;
            _updateJob = updateJob;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            _logger.LogTrace("New Job Requested.");
            return _updateJob;
        }

        public void ReturnJob(IJob job)
        {
            _logger.LogTrace("{Method} ({job})", nameof(ReturnJob), job.GetType().FullName);
        }
    }
}
