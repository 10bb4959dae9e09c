/*
 * A Quartz job factory that resolves each job from a fresh DI scope and hands that scope, and the
 * list of firm abbreviations, to jobs that accept them. The abbreviations are read once from
 * LogFirmen in the constructor, through a short-lived scoped context, and shared by every job the
 * factory creates. NewJob and ReturnJob form a pair: the scope opened in NewJob is disposed only
 * in ReturnJob, and only for jobs implementing IAlvedorScopedJob.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Extensions;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Quartz;
using Quartz.Spi;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvedor.Api.Svc.Jobs
{
    internal class AlvedorJobFactory : IJobFactory
    {
        private readonly ILogger<AlvedorJobFactory> _logger;
        private readonly IServiceProvider _serviceProvider;
        private readonly List<string> _firmenKuerzel;

        public AlvedorJobFactory(ILogger<AlvedorJobFactory> logger, IServiceProvider serviceProvider)
        {
            _logger = logger;
            _serviceProvider = serviceProvider;

            // The context's scope is disposed right after the query, so ToList must materialize
            // the abbreviations inside the using block.
            using (_serviceProvider.CreateScopedAlvedorContext(out IAlvedorContext context))
            {
                _firmenKuerzel = context.LogFirmen.Select(f=>f.FirmenKuerzel).ToList();
            }
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            _logger.LogTrace("{Method} ({@bundle}, {scheduler})",nameof(NewJob),bundle,scheduler);

            ////Neues Scope erstellen und Jobtype darin anfordern.
            IServiceScope jobScope = _serviceProvider.CreateScope();

            // Jobs are resolved from the new scope by their type, so every job type must be
            // registered in the container, or GetRequiredService throws.
            IJob job = (IJob)jobScope.ServiceProvider.GetRequiredService(bundle.JobDetail.JobType);

            // For jobs that are not IAlvedorScopedJob the scope is not stored, so ReturnJob has
            // nothing to dispose for them.
            if (job is IAlvedorScopedJob scopedJob)
            {
                scopedJob.Scope = jobScope;
            }

            if (job is IAlvedorMandatenAbhaenging mandatenAbhaenging)
            {
                // Every job receives the same list instance read in the constructor, not a copy.
                mandatenAbhaenging.Firmen = _firmenKuerzel;
            }
            
            return job;
        }

        public void ReturnJob(IJob job)
        {
            _logger.LogTrace("{Method} ({job})", nameof(ReturnJob), job);
            if (job is IAlvedorScopedJob jobContainer)
            {
                ////Scope dispose
                jobContainer.Scope.Dispose();
            }
        }
    }
}
