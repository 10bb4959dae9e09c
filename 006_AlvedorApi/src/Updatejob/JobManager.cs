using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alvedor.Api.Svc.Updatejob
{
    /// <summary>
    /// Schedules the single UpdateJob with a one-off trigger and a daily nightly trigger.
    /// </summary>
    internal class JobManager
    {
        private readonly ILogger<JobManager> _logger;
        private readonly UpdateJobFactory _factory;
        private IScheduler? _scheduler;
        public JobManager(ILogger<JobManager> logger,
                     UpdateJobFactory factory)
        {
            _logger = logger;
            _factory = factory;
        }
        public async void StartJobs()
        {
            //Create a Scheduler Factory with the required interface IJobfactory used by quartz scheduler to produce new jobs
            var sf = new StdSchedulerFactory();
            _scheduler = sf.GetScheduler().Result;
            // Must be set before scheduling: UpdateJob has no parameterless constructor, so Quartz
            // has to obtain instances from UpdateJobFactory.
            _scheduler.JobFactory = _factory;
            // job detail that we schedule, created through the job factory
            var jobDetail = JobBuilder.Create<UpdateJob>().Build();

            // trigger to fire our job once, one minute from now
            var trigger = TriggerBuilder.Create()
                                       .StartAt(DateTimeOffset.Now.AddMinutes(1))
                                       .Build();

            // the next random data-refresh time is between 0:00 - 2:58
            Random random = new Random();
            // Random.Next upper bounds are exclusive, so hour is 0-2 and minute is 0-58.
            var hour = random.Next(0, 3);
            var minute = random.Next(0, 59);
            _logger.LogInformation("Nightly ALVEDOR-ContactJob will be fired at {hour}:{minute}", hour, minute);

            // trigger to fire this once a day
            var nightlytrigger = TriggerBuilder.Create()
                .WithSchedule(CronScheduleBuilder.DailyAtHourAndMinute(hour, minute))
                .StartNow()
                .Build();

            // Both triggers fire the same job detail.
            var jobPairs = new Dictionary<IJobDetail, IReadOnlyCollection<ITrigger>>
            {
                [jobDetail] = new HashSet<ITrigger>
                {
                    trigger,
                    nightlytrigger
                }
            };

            // With replace set to false, existing jobs or triggers with the same keys are not
            // overwritten.
            await _scheduler.ScheduleJobs(jobPairs, false).ConfigureAwait(false);
            // Triggers only begin firing once the scheduler is started.
            await _scheduler.Start().ConfigureAwait(false);
        }
    }
}
