/*
 * Checks the service program's setup. The real container must resolve Service, AlvedorJobManager
 * and all seven jobs in both WartungV2 modes, and GetWaitForDbTries must turn minutes into retry
 * counts. StartJobsAsync must schedule every job with the expected triggers, which are read back
 * from the default Quartz scheduler. Daily turns a cron trigger into its time of day for these
 * comparisons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Svc.Jobs;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Xunit;

namespace Alvedor.Api.Svc.Tests;

public class ProgramTests
{
    private static readonly Type[] AllJobs =
    [
        typeof(UpdateJob), typeof(AktivitaetNotificationJob), typeof(AuftragNotificationJob), typeof(TerminNotificationJob),
        typeof(WartungVorschauJob), typeof(MobilerMonteurArtikelsyncIndexJob), typeof(ServiceInfoWriteJob)
    ];

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ContainerResolvesServiceJobManagerAndEveryJob(bool wartungV2)
    {
        // record: false keeps the real job services, so their dependencies must resolve as well.
        using var host = new ProgramTestHost(["A"], wartungV2, record: false);
        using var scope = host.Provider.CreateScope();

        Assert.NotNull(scope.ServiceProvider.GetRequiredService<Service>());
        Assert.NotNull(scope.ServiceProvider.GetRequiredService<AlvedorJobManager>());
        Assert.All(AllJobs, type => Assert.IsType(type, scope.ServiceProvider.GetRequiredService(type)));
    }

    /// <summary>
    /// At 30 seconds per try, 3 minutes give 6 tries. As the rows expect, 0 gives 10 and a negative
    /// value gives 0.
    /// </summary>
    [Theory]
    [InlineData(-1, 0)]
    [InlineData(0, 10)]
    [InlineData(3, 6)]
    public void WaitForDbTriesAreTheMinutesInThirtySecondSteps(int minutes, int tries)
    {
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["WaitForDbServerMinutes"] = minutes.ToString() }).Build();

        Assert.Equal(tries, Program.GetWaitForDbTries(configuration));
    }

    [Fact]
    public async Task StartJobsSchedulesTheSevenJobsWithTheirTriggers()
    {
        using var host = new ProgramTestHost(["A"]);
        DateTimeOffset before = DateTimeOffset.UtcNow;
        await host.Provider.GetRequiredService<AlvedorJobManager>().StartJobsAsync();
        DateTimeOffset after = DateTimeOffset.UtcNow;

        // A new StdSchedulerFactory with default settings returns the scheduler registered under
        // the default name. The test expects it to be the one that StartJobsAsync started.
        IScheduler scheduler = await new StdSchedulerFactory().GetScheduler();
        try
        {
            Assert.True(scheduler.IsStarted);
            var triggers = new Dictionary<Type, ITrigger[]>();
            foreach (JobKey key in await scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()))
            {
                // Triggers are keyed by job type, so a count of 7 also means seven different job
                // types.
                triggers[(await scheduler.GetJobDetail(key))!.JobType] = (await scheduler.GetTriggersOfJob(key)).ToArray();
            }

            Assert.Equal(7, triggers.Count);

            // Update: einmal eine Minute nach dem Start und jede Nacht zwischen 1:00 und 2:58
            ISimpleTrigger once = triggers[typeof(UpdateJob)].OfType<ISimpleTrigger>().Single();
            // A RepeatCount of 0 means the simple trigger fires once. Its start must fall one
            // minute after the window between before and after.
            Assert.Equal(0, once.RepeatCount);
            Assert.InRange(once.StartTimeUtc, before.AddMinutes(1), after.AddMinutes(1));
            TimeSpan nightly = Daily(triggers[typeof(UpdateJob)]);
            Assert.InRange(nightly, new TimeSpan(1, 0, 0), new TimeSpan(2, 58, 0));

            // Wartungsvorschau: 3 h vor dem Update, über Mitternacht als 23:59 + (negativ), also 3 h 1 min davor
            Assert.Equal(nightly.Add(new TimeSpan(24, 0, 0)).Subtract(new TimeSpan(3, 1, 0)), Daily(triggers[typeof(WartungVorschauJob)]));
            // Artikelsync: Update + 0:45 + 23:59, ohne die Tage also 44 min danach
            Assert.Equal(nightly.Add(new TimeSpan(0, 44, 0)), Daily(triggers[typeof(MobilerMonteurArtikelsyncIndexJob)]));

            // Benachrichtigungen und ServiceInfo: ab 20 s nach dem Start alle 1/5/1/15 Minuten ohne Ende
            foreach ((Type job, int minutes) in new[] { (typeof(AktivitaetNotificationJob), 1), (typeof(AuftragNotificationJob), 5), (typeof(TerminNotificationJob), 1), (typeof(ServiceInfoWriteJob), 15) })
            {
                // Each of these jobs must have exactly one trigger, and it must be a simple
                // trigger.
                ISimpleTrigger every = Assert.IsAssignableFrom<ISimpleTrigger>(Assert.Single(triggers[job]));
                Assert.Equal(TimeSpan.FromMinutes(minutes), every.RepeatInterval);
                // In Quartz, a RepeatCount of -1 means repeat without end.
                Assert.Equal(-1, every.RepeatCount);
                Assert.InRange(every.StartTimeUtc, before.AddSeconds(20), after.AddSeconds(20));
            }
        }
        finally
        {
            // The scheduler is shut down in finally, so its threads stop even when an assertion
            // fails.
            await scheduler.Shutdown();
        }
    }

    /// <summary>Uhrzeit des täglichen Cron-Triggers ("0 m h ? * *").</summary>
    private static TimeSpan Daily(IEnumerable<ITrigger> triggers)
    {
        // Cron fields run seconds, minutes, hours, so index 1 is the minute and index 2 the hour,
        // and seconds are ignored. Single requires exactly one cron trigger.
        string[] cron = triggers.OfType<ICronTrigger>().Single().CronExpressionString!.Split(' ');
        return new TimeSpan(int.Parse(cron[2]), int.Parse(cron[1]), 0);
    }
}
