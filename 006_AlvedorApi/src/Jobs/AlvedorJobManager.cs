/*
 * Creates the Quartz scheduler, plugs in the job factory, registers every background job with its
 * triggers and then starts the scheduler. UpdateJob runs once a minute after startup and again
 * nightly at a random time between 01:00 and 02:58. The Wartung preview job and the article-index
 * job are timed relative to that nightly time, and the notification and service-info jobs repeat
 * on the intervals their classes expose. The three private helpers build the one-shot, repeating
 * and daily cron triggers. The scheduler field is assigned only in StartJobsAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl;

namespace Alvedor.Api.Svc.Jobs;

internal class AlvedorJobManager
{
    private readonly ILogger<AlvedorJobManager> _logger;
    private readonly AlvedorJobFactory _factory;
    /// <summary>
    /// Null until StartJobsAsync assigns it.
    /// </summary>
    private IScheduler _scheduler;

    public AlvedorJobManager(ILogger<AlvedorJobManager> logger, AlvedorJobFactory factory)
    {
        _logger = logger;
        _factory = factory;
    }

    public async Task StartJobsAsync()
    {
        _scheduler = await new StdSchedulerFactory().GetScheduler();
        // Set before scheduling and starting, so Quartz creates the job instances through this
        // factory instead of its default one.
        _scheduler.JobFactory = _factory;

        var updateJob = JobBuilder.Create<UpdateJob>()
            .Build();
        var aktivitaetNotificationJob = JobBuilder.Create<AktivitaetNotificationJob>()
            .Build();
        var terminNotificationJob = JobBuilder.Create<TerminNotificationJob>()
            .Build();
        var wartungVorschauJob = JobBuilder.Create<WartungVorschauJob>()
            .Build();
        var mobilerMonteurArtikelsyncIndexJob = JobBuilder.Create<MobilerMonteurArtikelsyncIndexJob>()
            .Build();
        var auftragNotificationJob = JobBuilder.Create<AuftragNotificationJob>()
            .Build();
        var serviceInfoWriteJob = JobBuilder.Create<ServiceInfoWriteJob>()
            .Build();

        // One-shot trigger one minute after startup, so the update also runs soon after the
        // service starts and not only at night.
        var kontaktTrigger = GetTriggerNowAdditionalMinute(1);

        var rnd = new Random();
        // Next excludes its upper bound, so hour is 1 or 2 and minute is 0 to 58, spreading the
        // nightly run over about two hours.
        var hour = rnd.Next(1, 3);
        var minute = rnd.Next(0, 59);
        var nightlyKontaktTime = new TimeSpan(hour, minute, 0);

        var wartPreviewTime = nightlyKontaktTime.Subtract(new TimeSpan(3, 00, 00));
        // With hour at most 2, taking off three hours always gives a negative span, so this branch
        // always runs. Example: 01:30 minus 03:00 is -01:30, and 23:59 plus -01:30 gives 22:29,
        // the evening before.
        if (wartPreviewTime.TotalMinutes < 0)
        {
            // something wrong on the other side of the clock
            wartPreviewTime = new TimeSpan(23, 59, 0).Add(wartPreviewTime);
        }

        var nightlyTrigger = GetTriggerNightly(hour, minute);
        _logger.LogInformation("Nightly ALVEDOR-ContactJob will be fired at {hour:00}:{minute:00}", hour, minute);

        var wartPreviewTrigger = GetTriggerNightly(wartPreviewTime.Hours, wartPreviewTime.Minutes);
        _logger.LogInformation("Nightly WartPreviewJob will be fired at {hour:00}:{minute:00}", wartPreviewTime.Hours, wartPreviewTime.Minutes);

        var mobilerMonteurArtikelsyncIndexTime = nightlyKontaktTime.Add(new TimeSpan(0, 45, 0));
        // Adding 23:59 pushes the span past one day, and only Hours and Minutes are read below, so
        // the day part drops out. Example: 01:30 plus 0:45 is 02:15, plus 23:59 is 1 day 02:14, so
        // the job fires at 02:14.
        var mobilerMonteurArtikelsyncIndexTime2 = new TimeSpan(23, 59, 0).Add(mobilerMonteurArtikelsyncIndexTime);

        var mobilerMonteurArtikelsyncIndexTrigger = GetTriggerNightly(mobilerMonteurArtikelsyncIndexTime2.Hours, mobilerMonteurArtikelsyncIndexTime2.Minutes);
        _logger.LogInformation("Nightly MobilerMonteurArtikelsyncIndexJob will be fired at {hour:00}:{minute:00}", mobilerMonteurArtikelsyncIndexTime2.Hours, mobilerMonteurArtikelsyncIndexTime2.Minutes);

        // Tell quartz to schedule the job using our trigger
        var jobs = new Dictionary<IJobDetail, IReadOnlyCollection<ITrigger>>
        {
            { updateJob, new HashSet<ITrigger> { kontaktTrigger, nightlyTrigger } },
            { aktivitaetNotificationJob, new HashSet<ITrigger> { GetTriggerEveryXMintues(AktivitaetNotificationJob.RepeatIntervall) } },
            { auftragNotificationJob, new HashSet<ITrigger> { GetTriggerEveryXMintues(AuftragNotificationJob.RepeatIntervall) } },
            { terminNotificationJob, new HashSet<ITrigger> { GetTriggerEveryXMintues(TerminNotificationJob.RepeatIntervall) } },
            { wartungVorschauJob, new HashSet<ITrigger> { wartPreviewTrigger } },
            { mobilerMonteurArtikelsyncIndexJob, new HashSet<ITrigger> { mobilerMonteurArtikelsyncIndexTrigger } },
            { serviceInfoWriteJob, new HashSet<ITrigger> { GetTriggerEveryXMintues(ServiceInfoWriteJob.RepeatIntervall) } }
        };

        try
        {
            // All jobs must be scheduled before Start; false for replace means stored jobs or
            // triggers with the same keys are not overwritten.
            await _scheduler.ScheduleJobs(jobs, false);
            await _scheduler.Start();
        }
        catch (Exception e)
        {
            // Writes the exception to the console and rethrows, so the caller still sees the
            // failure.
            Console.WriteLine(e);
            throw;
        }
    }

    private ITrigger GetTriggerNowAdditionalMinute(int additionalMinutes)
    {
        _logger.LogTrace("{Method} ()", nameof(GetTriggerNowAdditionalMinute));
        // No schedule is attached, so this trigger fires only once.
        return TriggerBuilder.Create().StartAt(DateTimeOffset.Now.AddMinutes(additionalMinutes)).Build();
    }

    private ITrigger GetTriggerEveryXMintues(TimeSpan repeatIntervall)
    {
        _logger.LogTrace("{Method} ()", nameof(GetTriggerEveryXMintues));
        // The interval is cut to whole minutes, e.g. 90 seconds becomes 1; the first firing comes
        // 20 seconds after the trigger is built.
        return TriggerBuilder.Create()
            .WithSimpleSchedule(x => { x.WithIntervalInMinutes((int)repeatIntervall.TotalMinutes).RepeatForever(); })
            .StartAt(DateTimeOffset.Now.AddSeconds(20))
            .Build();
    }

    private ITrigger GetTriggerNightly(int hour, int minute)
    {
        _logger.LogTrace("{Method} ()", nameof(GetTriggerNightly));
        // Daily cron at hour:minute; StartNow only makes the trigger active, and the first firing
        // is the next matching time.
        return TriggerBuilder.Create()
            .WithSchedule(CronScheduleBuilder.DailyAtHourAndMinute(hour, minute))
            .StartNow()
            .Build();
    }
}
