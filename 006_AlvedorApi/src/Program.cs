/*
 * The entry point builds configuration and a DI container, then runs the API as a Topshelf Windows
 * service. On start it waits for the Grunddaten database, connects the relay connector that
 * forwards to the local web host, starts the scheduled jobs through AlvedorJobManager and starts
 * the web host through Service. On stop it disconnects the relay and then stops the web host.
 * While the service object is constructed, the service settings receive the service name and the
 * relay authority URL, and they reach the web host through Service.Collection. The license server
 * and WartungV2 values are read from bnContrl.ini under PathBnWin.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Security.LicenseConnect;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Contracts;
using Alvedor.Api.Svc.Jobs;
using System;
using System.IO;
using System.Reflection;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Core;
using Thinktecture.Relay.OnPremiseConnector;
using Topshelf;
using Alvedor.Api.Service;
using Alvedor.Api.Web;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Web.Contracts;
using Alvedor.Api.Models.Artikel;

namespace Alvedor.Api.Svc
{
    public static class Program
    {
        private const int DefaultPort = 5000;
        /// <summary>
        /// Set on start and cleared on stop; it is static so WhenStopped can reach the connector
        /// created in WhenStarted.
        /// </summary>
        private static RelayServerConnector _connector;
        private const string RegionAllgemein = "Allgemein";
        private const string RegionAlvedor = "ALVEDOR";
        private const string ValueLicServer = "LicServer";
        private const string ValueWartungV2 = "WartungV2";
        /// <summary>
        /// The pause between database availability checks; GetWaitForDbTries divides the configured
        /// wait time by it.
        /// </summary>
        private const int WaitForDbServerPauseSeconds = 30;

        public static void Main()
        {
            IConfiguration configuration = GetConfiguration();
            // This container is separate from the web host's; the same provider serves every
            // lambda below.
            ServiceProvider serviceProvider = GetServiceCollection(configuration).BuildServiceProvider();

            // Log.Logger is set before HostFactory.Run so the catch below can log; Topshelf gets
            // its own logger instance built from the same configuration.
            Log.Logger = ConfigLogger(configuration);
            try
            {
                HostFactory.Run(config =>
                {
                    config.UseSerilog(ConfigLogger(configuration));
                    config.SetStartTimeout(TimeSpan.FromMinutes(1));
                    config.SetServiceName(TextConstants.ServiceName);
                    config.SetDisplayName(TextConstants.ServiceDisplayName);
                    config.SetDescription("Backenddienst für Webapplikationen von ALVEDOR Informationssysteme GmbH");

                    config.StartAutomaticallyDelayed();

                    config.Service<Service>(s =>
                    {
                        s.ConstructUsing(factory =>
                        {
                            IServiceSettings serviceSettings = serviceProvider.GetRequiredService<IServiceSettings>();
                            serviceSettings.CurrentServiceName = factory.ServiceName;

                            IRelayConnectService relayConnectService = serviceProvider.GetRequiredService<IRelayConnectService>();
                            // Blocks on the asynchronous URL build because the ConstructUsing
                            // lambda is synchronous.
                            serviceSettings.CurrentRelayServerUri = relayConnectService.BuildAuthorityUrlAsync().GetAwaiter().GetResult().AuthorityUrlComputed;

                            Service service = serviceProvider.GetRequiredService<Service>();
                            // A new collection is created only when none is set; the settings
                            // singleton added to it reaches the web host, which Service.Start
                            // builds from Collection.
                            service.Collection ??= new ServiceCollection();

                            service.Collection.AddSingleton(serviceSettings);

                            return service;
                        });
                        s.WhenStarted((service, control) => {
                            IDbAvailabilityService dbAvailabilityService = serviceProvider.GetRequiredService<IDbAvailabilityService>();
                            int waitForDbTries = GetWaitForDbTries(configuration);
                            // Waiting happens before anything else starts. Each retry asks
                            // Topshelf for 30 more seconds, so the one-minute start timeout is not
                            // reached while waiting.
                            dbAvailabilityService.WaitForGrunddatenDb(waitForDbTries, WaitForDbServerPauseSeconds, () => { control.RequestAdditionalTime(TimeSpan.FromSeconds(30)); });
                            _connector = StartConnector(configuration, serviceProvider);
                            // The returned task is not awaited, so start-up continues while the
                            // jobs are still being set up.
                            serviceProvider.GetRequiredService<AlvedorJobManager>().StartJobsAsync();
                            return service.Start(control);
                        });
                        s.WhenStopped((service, control) =>
                        {
                            // The relay is disconnected before the web host stops, so relayed
                            // requests end before their local target goes away.
                            StopConnector();
                            return service.Stop(control);
                        });
                    });
                });
            }
            catch (Exception ex)
            {
                // Only exceptions escaping HostFactory.Run arrive here; the log is flushed because
                // Main ends right after.
                Log.Logger.Error(ex, ex.Message);
                Log.CloseAndFlush();
            }
        }

        /// <summary>
        /// Converts WaitForDbServerMinutes into a retry count. A negative value gives 0 tries, and
        /// 0 or a missing key falls back to 5 minutes; otherwise the result is minutes*60/30. For
        /// example, 10 minutes gives 20 tries and the default gives 10.
        /// </summary>
        internal static int GetWaitForDbTries(IConfiguration configuration)
        {
            const int MinUptimeMinutes = 5;
            const int minUpTime = 0;

            int waitForDbTime = configuration.GetValue<int>("WaitForDbServerMinutes");

            if (waitForDbTime < minUpTime)
            {
                return 0;
            }

            if (waitForDbTime == 0)
            {
                waitForDbTime = MinUptimeMinutes;
            }

            return waitForDbTime * 60 / WaitForDbServerPauseSeconds;
        }

        private static RelayServerConnector StartConnector(IConfiguration relayConfig, ServiceProvider serviceProvider)
        {
            var username = relayConfig.GetValue<string>("Relay:Username");
            var password = relayConfig.GetValue<string>("Relay:Password");

            // The relay URL is looked up using the relay username as the link id.
            Uri url = GetRelayBaseUrl(username, serviceProvider);

            var connector = new RelayServerConnector(Assembly.GetEntryAssembly(), username, password, url, (int)TimeSpan.FromMinutes(5).TotalSeconds)
            {
                RelayedRequestHeader = "X-Relayed"
            };

            var port = relayConfig.GetValue<int?>("Port") ?? DefaultPort;

            connector.RegisterOnPremiseTarget("pwa", new Uri($"http://localhost:{port}"), false);

            // ConnectAsync is not awaited, so the connector is returned while it is still
            // connecting.
            connector.ConnectAsync();
            return connector;
        }

        private static Uri GetRelayBaseUrl(string linkId, ServiceProvider serviceProvider)
        {
            IRelayConnectService relayServerConnectService = serviceProvider.GetRequiredService<IRelayConnectService>();
            return new Uri(
                relayServerConnectService.GetRelayConfigAsync(linkId).GetAwaiter().GetResult().RelayUrl
            );
        }

        private static void StopConnector()
        {
            // The null-conditional calls make a stop without a prior start do nothing.
            _connector?.Disconnect();
            _connector?.Dispose();
            _connector = null;
        }

        private static IConfiguration GetConfiguration()
        {
            // appsettings.json next to the executable is required; if the file is missing, Build
            // throws.
            return new ConfigurationBuilder()
                .SetBasePath(Path.Combine(AppContext.BaseDirectory))
                .AddJsonFile("appsettings.json", false)
                .Build();
        }

        private static Logger ConfigLogger(IConfiguration config)
        {
            return new LoggerConfiguration()
                .ReadFrom.Configuration(config)
                .CreateLogger();
        }

        internal static IServiceCollection GetServiceCollection(IConfiguration configuration)
        {
            // The ini file is read once while the container is built, so later changes to it need
            // a restart to take effect.
            IniHelper iniHelper = new IniHelper();
            string path = BnContrlIniFilePath(configuration);

            string licserver = iniHelper.GetIniValue(path, RegionAllgemein, ValueLicServer);
            // Only the exact string "1" turns WartungV2 on.
            bool wartungV2 = iniHelper.GetIniValue(path, RegionAlvedor, ValueWartungV2) == "1";

            // Each job type is registered here so AlvedorJobFactory can resolve it by type from a
            // job scope.
            IServiceCollection serviceCollection = new ServiceCollection()
                .AddLogging(builder =>
                {
                    builder.AddSerilog();
                })
                .AddScoped<IConfiguration>(_ => GetConfiguration())
                .AddAlvedorArtikelModel()
                .AddAlvedorModel(config =>
                {
                    config.WartungV2 = wartungV2;
                })
                .AddScoped<BnContrlIniSettings>(_ => new BnContrlIniSettings(path))
                .AddScoped<Service>()
                .AddScoped<ServiceInfoWriteJob>()
                .AddScoped<MobilerMonteurArtikelsyncIndexJob>()
                .AddScoped<WartungVorschauJob>()
                .AddScoped<TerminNotificationJob>()
                .AddScoped<AuftragNotificationJob>()
                .AddScoped<AktivitaetNotificationJob>()
                .AddScoped<UpdateJob>();
            serviceCollection
                .AddScoped<AlvedorJobFactory>()
                .AddScoped<AlvedorJobManager>();

            // TryAdd keeps any IMemoryCache registered earlier in the chain instead of adding a
            // second one.
            serviceCollection.TryAddSingleton<IMemoryCache, MemoryCache>();

            serviceCollection
                .AddAlvedorSharedComponents()
                .AddAlvedorServices(wartungV2, (LicenseSettings licenseSettings) =>
                    {
                        // An empty LicServer entry in the ini falls back to LicenseServerHostname
                        // from appsettings.json.
                        licenseSettings.LicenseServerHostname = licserver == "" ? configuration.GetValue<string>("LicenseServerHostname") : licserver;
                        licenseSettings.DiscoveryPort = configuration.GetValue<int>("LicenseDiscoveryPort");
                        licenseSettings.ServerPort = configuration.GetValue<int>("LicenseServerPort");
                    })
                .AddHttpContextAccessor();

            serviceCollection
                .AddAlvedorWebCollection();

            return serviceCollection;
        }

        private static string BnContrlIniFilePath(IConfiguration alvedorConfig)
        {
            // PathBnWin from appsettings.json names the folder that holds bnContrl.ini.
            return Path.Combine(alvedorConfig.GetValue<string>("PathBnWin"), "bnContrl.ini");
        }
    }
}
