/*
 * Runs each scheduled job as the scheduler would, on a ProgramTestHost whose job services record
 * their calls. One test compares the exact call log per case, one checks that a switched-off
 * setting silences a job, and one checks the scope and tenant list the factory hands out. Bundle
 * builds the trigger data, and a missing previous fire time stands for the first firing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvedor.Api.Svc.Jobs;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using Xunit;

namespace Alvedor.Api.Svc.Tests;

/// <summary>
/// Die Jobs, wie der Scheduler sie ausführt: AlvedorJobFactory.NewJob aus Programs Container, Execute, ReturnJob.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Each entry holds the job type, the tenant codes written to LogFirmen, whether to simulate
    /// the first firing, and the calls expected in order, written as call@tenant. Without tenants
    /// Artikelsync runs one Rebuild, while with tenants it clears every tenant before building any.
    /// </summary>
    public static readonly TheoryData<Type, string[], bool, string[]> Runs = new()
    {
        // ohne Mandanten in LogFirmen: einmal ohne ?mandant=
        { typeof(UpdateJob), [], false, ["Update@"] },
        { typeof(AktivitaetNotificationJob), [], false, ["Aktivitaeten@", "Push Aktivitaet 7 an HB"] },
        { typeof(TerminNotificationJob), [], false, ["Termine@", "Push Termin 8 an HB"] },
        { typeof(AuftragNotificationJob), [], false, ["Auftraege()@", "Push Auftrag MA- an HB", "Push Entzogen MX- an HB"] },
        { typeof(WartungVorschauJob), [], false, ["Vorschau@"] },
        { typeof(MobilerMonteurArtikelsyncIndexJob), [], false, ["Rebuild@"] },
        { typeof(ServiceInfoWriteJob), [], false, ["ServiceInfo(15)@"] },
        // je Mandant mit ?mandant=; gleiche Auftrag-Benachrichtigungen (Empfänger, Betreff) gehen nur einmal hinaus
        { typeof(AuftragNotificationJob), ["A", "B"], false, ["Auftraege(A)@A", "Auftraege(B)@B", "Push Auftrag MA-A an HB", "Push Entzogen MX-A an HB"] },
        { typeof(WartungVorschauJob), ["A", "B"], false, ["Vorschau@A", "Vorschau@B"] },
        { typeof(MobilerMonteurArtikelsyncIndexJob), ["A", "B"], false, ["Clear@A", "Clear@B", "Build@A", "Build@B"] },
        // ServiceInfo endet nach dem ersten Mandanten, für den das Schreiben gelingt
        { typeof(ServiceInfoWriteJob), ["A", "B"], false, ["ServiceInfo(15)@A"] },
        // erster Lauf (keine vorige Auslösung): Aktivitäten und Aufträge werden nur abgefragt, Termine auch gesendet
        { typeof(AktivitaetNotificationJob), [], true, ["Aktivitaeten@"] },
        { typeof(AuftragNotificationJob), ["A"], true, ["Auftraege(A)@A"] },
        { typeof(TerminNotificationJob), [], true, ["Termine@", "Push Termin 8 an HB"] }
    };

    [Theory]
    [MemberData(nameof(Runs))]
    public async Task JobRunsItsServiceForEachTenant(Type jobType, string[] firmen, bool firstRun, string[] calls)
    {
        using var host = new ProgramTestHost(firmen);

        await RunAsync(host, jobType, firstRun);

        // Comparing the arrays checks the whole ordered log, so any extra, missing or reordered
        // call fails.
        Assert.Equal(calls, host.Recorder.Calls);
    }

    /// <summary>
    /// The named setting is set to "true" in the configuration. The WartungVorschauJob row with no
    /// setting shows that this job also calls nothing when WartungV2 is off.
    /// </summary>
    [Theory]
    [InlineData(typeof(UpdateJob), "DisableUpdate", true)]
    [InlineData(typeof(AktivitaetNotificationJob), "DisableNotifications", true)]
    [InlineData(typeof(AuftragNotificationJob), "DisableNotifications", true)]
    [InlineData(typeof(TerminNotificationJob), "DisableNotifications", true)]
    [InlineData(typeof(WartungVorschauJob), "DisableWartungVorschau", true)]
    [InlineData(typeof(WartungVorschauJob), null, false)]
    [InlineData(typeof(ServiceInfoWriteJob), "DoNotTransmitDataForServiceConsole", true)]
    public async Task SwitchedOffJobCallsNoService(Type jobType, string setting, bool wartungV2)
    {
        // Tenant "A" exists, so an empty log shows that the switch, not a missing tenant, stopped
        // the job.
        using var host = new ProgramTestHost(["A"], wartungV2, setting);

        await RunAsync(host, jobType, firstRun: false);

        Assert.Empty(host.Recorder.Calls);
    }

    [Theory]
    [InlineData(typeof(UpdateJob), false, false)]
    [InlineData(typeof(AktivitaetNotificationJob), true, false)]
    [InlineData(typeof(TerminNotificationJob), true, false)]
    [InlineData(typeof(AuftragNotificationJob), true, true)]
    [InlineData(typeof(WartungVorschauJob), true, true)]
    [InlineData(typeof(ServiceInfoWriteJob), true, true)]
    [InlineData(typeof(MobilerMonteurArtikelsyncIndexJob), false, true)]
    public void FactoryGivesJobItsScopeAndTheTenantsFromLogFirmen(Type jobType, bool scoped, bool mandantenAbhaengig)
    {
        using var host = new ProgramTestHost(["A", "B"]);
        var factory = host.Provider.GetRequiredService<AlvedorJobFactory>();

        // The job is only created here, not executed, so firstRun matters only for building the
        // bundle.
        IJob job = factory.NewJob(Bundle(jobType, firstRun: true), null);

        Assert.IsType(jobType, job);
        // Tenant-dependent jobs get the LogFirmen codes in seeded order. For all other jobs the
        // cast yields null, and the expectation says the same.
        Assert.Equal(mandantenAbhaengig ? new List<string> { "A", "B" } : null, (job as IAlvedorMandatenAbhaenging)?.Firmen);
        IServiceScope scope = (job as IAlvedorScopedJob)?.Scope;
        Assert.Equal(scoped, scope != null);
        // After ReturnJob the job's scope must be disposed, so resolving from it throws
        // ObjectDisposedException.
        factory.ReturnJob(job);
        if (scoped)
        {
            Assert.Throws<ObjectDisposedException>(() => scope.ServiceProvider.GetService<Service>());
        }
    }

    /// <summary>
    /// Mirrors one firing: the context gets no scheduler (null), only the bundle and the job.
    /// </summary>
    private static async Task RunAsync(ProgramTestHost host, Type jobType, bool firstRun)
    {
        var factory = host.Provider.GetRequiredService<AlvedorJobFactory>();
        TriggerFiredBundle bundle = Bundle(jobType, firstRun);
        IJob job = factory.NewJob(bundle, null);
        await job.Execute(new JobExecutionContextImpl(null, bundle, job));
        factory.ReturnJob(job);
    }

    private static TriggerFiredBundle Bundle(Type jobType, bool firstRun)
    {
        DateTimeOffset now = DateTimeOffset.UtcNow;
        var trigger = (IOperableTrigger)TriggerBuilder.Create().StartNow().Build();
        // The arguments are the job detail, the trigger, no calendar and not recovering. Fire and
        // scheduled time are now, the previous fire time is null on a first run or one minute
        // earlier otherwise, and there is no next fire time.
        return new TriggerFiredBundle(JobBuilder.Create(jobType).Build(), trigger, null, false, now, now, firstRun ? null : now.AddMinutes(-1), null);
    }
}
