/*
 * Registers the API's services with the ASP.NET Core dependency injection container through one
 * public entry point, AddAlvedorServices. That entry point chains many private grouping methods,
 * and each returns the same IServiceCollection so the next call can continue. A single wartungV2
 * flag is passed into the maintenance-related groups, and each group binds a shared interface to
 * either a Wwv2 or a Wwv1 implementation. Most services are scoped, so a web request gets one
 * instance. A few configuration, helper and diff-list types are singletons, and the
 * IdentityServer4 claims service is transient.
 */
using Alvedor.Api.Service.AutoMapper;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Security;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect;
using Alvedor.Api.Service.Security.LicenseConnect.Broadcast;
using Alvedor.Api.Service.Security.LicenseConnect.Broadcast.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Service.Services;
using Alvedor.Api.Service.Services.Adresse;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Suche;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.Archiv;
using Alvedor.Api.Service.Services.Archiv.BezugSuche;
using Alvedor.Api.Service.Services.Archiv.BezugSuche.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Archiv.Helpers;
using Alvedor.Api.Service.Services.Artikel;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.ArtikelScanner;
using Alvedor.Api.Service.Services.ArtikelScanner.Contracts;
using Alvedor.Api.Service.Services.AzureConnect;
using Alvedor.Api.Service.Services.AzureConnect.Contracts;
using Alvedor.Api.Service.Services.Baustellenlager;
using Alvedor.Api.Service.Services.Baustellenlager.Contracts;
using Alvedor.Api.Service.Services.Bestellwesen;
using Alvedor.Api.Service.Services.Bestellwesen.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Core;
using Alvedor.Api.Service.Services.Core.Contracts;
using Alvedor.Api.Service.Services.Dashboard;
using Alvedor.Api.Service.Services.Dashboard.Contracts;
using Alvedor.Api.Service.Services.Druck;
using Alvedor.Api.Service.Services.Druck.Contracts;
using Alvedor.Api.Service.Services.Eisbaer;
using Alvedor.Api.Service.Services.Eisbaer.Contracts;
using Alvedor.Api.Service.Services.Favoriten;
using Alvedor.Api.Service.Services.Firmenstamm;
using Alvedor.Api.Service.Services.Firmenstamm.Contracts;
using Alvedor.Api.Service.Services.GeoLocation;
using Alvedor.Api.Service.Services.GeoLocation.Contracts;
using Alvedor.Api.Service.Services.Geraet;
using Alvedor.Api.Service.Services.Geraet.Contracts;
using Alvedor.Api.Service.Services.HalloPetra;
using Alvedor.Api.Service.Services.HalloPetra.Contracts;
using Alvedor.Api.Service.Services.Lager;
using Alvedor.Api.Service.Services.Lager.Contracts;
using Alvedor.Api.Service.Services.Lizenzierung;
using Alvedor.Api.Service.Services.Lizenzierung.Contracts;
using Alvedor.Api.Service.Services.LieferscheinApp;
using Alvedor.Api.Service.Services.LieferscheinApp.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Mobilermonteur.Contracts;
using Alvedor.Api.Service.Services.MyTga;
using Alvedor.Api.Service.Services.MfrConnect;
using Alvedor.Api.Service.Services.MfrConnect.Contracts;
using Alvedor.Api.Service.Services.Push;
using Alvedor.Api.Service.Services.Push.Contracts;
using Alvedor.Api.Service.Services.Nummernkreis;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Service.Services.Odv;
using Alvedor.Api.Service.Services.Projektampel;
using Alvedor.Api.Service.Services.Projektampel.Contracts;
using Alvedor.Api.Service.Services.ServiceConsole;
using Alvedor.Api.Service.Services.ServiceConsole.Contracts;
using Alvedor.Api.Service.Services.Termin;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Service.Services.Textbausteinverwaltung;
using Alvedor.Api.Service.Services.Textbausteinverwaltung.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige;
using Alvedor.Api.Service.Services.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.SpezialSuche;
using Alvedor.Api.Service.Services.Wartungswesen.Vorschau;
using Alvedor.Api.Service.Services.Wartungswesen.Vorschau.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Alvedor.Api.Shared;
using IdentityServer4.Services;
using IdentityServer4.Validation;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Diagnostics.CodeAnalysis;
using LorneLio;
using Microsoft.AspNetCore.StaticFiles;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service
{
    /// <summary>
    /// The static class holds only container registrations, and the attribute keeps it out of code
    /// coverage figures. Each private method registers one functional area. If a service type is
    /// registered twice, a single resolution gets the last registration and an IEnumerable
    /// resolution gets all of them, so moving registrations between groups can change which
    /// implementation wins.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class AlvedorServiceCollectionExtensions
    {
        /// <summary>
        /// Call this once at startup with the maintenance-version flag and a callback that
        /// configures LicenseSettings. The flag reaches the favourites configuration and the six
        /// groups that take it as a parameter. The callback is passed unchanged to the security
        /// group. The container resolves dependencies lazily, so chain order does not need to
        /// follow dependency order. Lifetimes must still fit together: a singleton such as
        /// IVersionService or IClientVersionHandlingService must not take a scoped service like
        /// IBenutzerContext. If it did, it would keep one request's instance for the whole
        /// application, and scope validation would reject the resolution.
        /// </summary>
        public static IServiceCollection AddAlvedorServices(this IServiceCollection services, bool wartungV2, Action<LicenseSettings> securityArgs)
            => services
                .AddSecurityServices(securityArgs)
                .AddNotificiationServices()
                .AddAlvedorBenutzerServices()
                .AddDruckServices()
                .AddSingleton<IMapperConfigurationFactory, MapperConfigurationFactory>()
                .AddScoped<IAbteilungService, AbteilungService>()
                .AddBestellungServices()
                .AddScoped<ICoreService, CoreService>()
                .AddScoped<ICultureService, CultureService>()
                .AddScoped<ICustomConfigurationService, CustomConfigurationService>()
                .AddScoped<IDashboardService, DashboardService>()
                .AddScoped<IFeiertagService, FeiertagService>()
                .AddScoped<IGrunddatenService, GrunddatenService>()
                .AddScoped<ILiveGrunddatenService, LiveGrunddatenService>()
                .AddScoped<IIdentitySrvConnector, IdentitySrvConnector>()
                .AddScoped<IKeycloakConnector, KeycloakConnector>()
                .AddScoped<ILohnartService, LohnartService>()
                .AddScoped<IMailService, MailService>()
                .AddScoped<IMandantService, MandantService>()
                .AddScoped<IMissingImageService, MissingImageService>()
                .AddScoped<IMontageAuftragService, MontageAuftragService>()
                .AddScoped<IMontageauftragPositionService, MontageauftragPositionService>()
                .AddScoped<IMontageAuftragHelperService, MontageAuftragHelperService>()
                .AddScoped<IPdfComponentRegistrationService, PdfComponentRegistrationService>()
                .AddScoped<IPersonalService, PersonalService>()
                .AddScoped<IProjektService, Services.ProjektService>()
                .AddScoped<IRechtService, RechtService>()
                .AddScoped<IRegieService, Services.RegieService>()
                .AddScoped<IRohstoffService, RohstoffService>()
                .AddScoped<IElasticSearchServiceFactory, ElasticSearchServiceFactory>()
                .AddScoped<IElasticSearchPushService, ElasticSearchPushService>()
                .AddScoped<IServiceInfoWriteService, ServiceInfoWriteService>()
                .AddScoped<IServiceConsoleDataInterpreterService, ServiceConsoleDataInterpreterService>()
                .AddScoped<IStatusService, StatusService>()
                .AddScoped<IUpdateService, UpdateService>()
                .AddSingleton<IVersionService, VersionService>()
                .AddSingleton<IClientVersionHandlingService, ClientVersionHandlingService>()
                .AddScoped<IWartAuftragService, WartAuftragService>()
                .AddScoped<IWeblizenzConnectService, WeblizenzConnectService>()
                .AddScoped<IGeraetService, GeraetService>()
                .AddScoped<IArtikelServiceHelper, ArtikelServiceHelper>()
                .AddScoped<ICrPortalService, CrPortalService>()
                .AddScoped<ITextbausteinService, TextbausteinService>()
                .AddScoped<IStringWriterWithEncodingFactory, StringWriterWithEncodingFactory>()
                .AddScoped<IRegieStatusService, RegieStatusService>()
                .AddScoped<ILagerService, LagerService>()
                .AddScoped<IBaustellenlagerService, BaustellenlagerService>()

                .AddScoped<IDbAvailabilityService, DbAvailabilityService>()
                .AddScoped<IRexxService, RexxService>()

                .AddHelperServices()
                .AddAzureServices()
                .AddAdresseServices()
                .AddAktivitaetServices()
                .AddAktivitaetSucheServices()
                .AddArtikelServices()
                .AddFavoritenServices(cfg =>
                {
                    // The favourites group gets the flag through a configuration callback rather
                    // than a parameter. The lambda copies wartungV2 into cfg.WartungV2 so
                    // favourites follow the same maintenance version as the other groups.
                    cfg.WartungV2 = wartungV2;
                })
                .AddLieferscheinAppServices()
                .AddMobilerMonteurServices()
                .AddNummernkreisServices()
                .AddOdvServices()
                .AddMyTgaServices()
                .AddWartungServices()
                .AddProjektampelServices()
                .AddTermineServices()
                .AddAktivitaetenverwaltungServices(wartungV2)
                .AddArchivServices(wartungV2)
                .AddArtikelScannerServices(wartungV2)
                .AddMobilerMonteurServices()
                .AddVorgangssucheServices(wartungV2)
                .AddVorgangAnzeige(wartungV2)
                .AddZeiterfassungServices(wartungV2)
                .AddSmsServices()
                .AddHalloPetraServices();

        /// <summary>
        /// Pairs the user service with IBenutzerContext. Both are scoped, so every service resolved
        /// in the same request sees the same context instance.
        /// </summary>
        private static IServiceCollection AddAlvedorBenutzerServices(this IServiceCollection services)
            => services
                .AddScoped<IBenutzerService, BenutzerService>()
                .AddScoped<IBenutzerContext, BenutzerContext>();

        /// <summary>
        /// Groups the company master data service with the ListLabel factory used for printing.
        /// Both are scoped.
        /// </summary>
        private static IServiceCollection AddDruckServices(this IServiceCollection services)
            => services
                .AddScoped<IFirmenstammService, FirmenstammService>()
                .AddScoped<IListLabelFactory, ListLabelFactory>();

        /// <summary>
        /// Called only at the end of AddSecurityServices, which passes the caller's LicenseSettings
        /// callback through to it. ILicenseSettings is a singleton built by a factory lambda. The
        /// container creates it on first resolution, and that one instance is then shared by every
        /// scope. The lambda captures securityArgs and hands it to the LicenseSettings constructor.
        /// The connectors, the UDP client factory and the communication factory are scoped, so a
        /// new set is created for each request.
        /// </summary>
        private static IServiceCollection AddAlvedorSecurityServices(this IServiceCollection services, Action<LicenseSettings> securityArgs)
            => services
                .AddScoped<ILicenseValidator, LicenseValidator>()
                .AddSingleton<ILicenseSettings>(_ => new LicenseSettings(securityArgs))
                .AddScoped<ILicenseParser, LicenseParser>()
                .AddScoped<IWebLicensesServerConnector, WebLicensesServerConnector>()
                .AddScoped<ILicenseConnector, LicenseConnector>()
                .AddScoped<ILicenseAdapter, LicenseAdapter>()
                .AddScoped<IUdpClientFactory, UdpClientFactory>()
                .AddScoped<ICommunicationFactory, CommunicationFactory>();

        /// <summary>
        /// Two singleton diff lists, AuftragNotificationDiffList and
        /// AktivitaetNotificationDiffList, sit beside scoped notification services. Any state in
        /// those lists lives for the whole application and is shared by concurrent requests. The
        /// scoped services may depend on these singletons, but the singletons must not depend on
        /// scoped services.
        /// </summary>
        private static IServiceCollection AddNotificiationServices(this IServiceCollection services)
            => services
                .AddScoped<IPushService, PushService>()
                .AddScoped<IAppClientService, AppClientService>()
                .AddScoped<ITerminNotificationService, TerminNotificationService>()
                .AddScoped<IAuftragNotificationService, AuftragNotificationService>()
                .AddScoped<IAktivitaetNotificationService, AktivitaetNotificationService>()
                .AddSingleton<AuftragNotificationDiffList>()
                .AddSingleton<AktivitaetNotificationDiffList>();

        /// <summary>
        /// Mixes lifetimes. IRtfHelper and IMandantHelper are singletons, so one instance serves
        /// every request and neither may take scoped dependencies. The zip, archive-unzip, position
        /// and personnel helpers are scoped.
        /// </summary>
        private static IServiceCollection AddHelperServices(this IServiceCollection services)
            => services
                .AddScoped<IArchivUnzipHelper, ArchivUnzipHelper>()
                .AddScoped<IZipHelper, ZipHelper>()
                .AddSingleton<IRtfHelper, RtfHelper>()
                .AddScoped<IPositionHelper, PositionHelper>()
                .AddScoped<IPersonalHelper, PersonalHelper>()
                .AddSingleton<IMandantHelper, MandantHelper>();

        /// <summary>
        /// Registers the filename, client-factory and connection-string services for the Azure
        /// exchange, each scoped. The Azure exchange services for the archive and the mobile fitter
        /// are registered in their own groups.
        /// </summary>
        private static IServiceCollection AddAzureServices(this IServiceCollection services)
            => services
                .AddScoped<IAzureExchangeFilenameService, AzureExchangeFilenameService>()
                .AddScoped<IAzureServiceClientFactory, AzureServiceClientFactory>()
                .AddScoped<IAzureConnectionStringService, AzureConnectionStringService>();

        /// <summary>
        /// IGeoCodingService is bound to the Google-based implementation. Code that depends only on
        /// the interface gets that provider without knowing about it. Switching providers means
        /// changing this one line.
        /// </summary>
        private static IServiceCollection AddAdresseServices(this IServiceCollection services)
            => services
                .AddScoped<ITextRechercheService, TextRechercheService>()
                .AddScoped<IOrtService, OrtService>()
                .AddScoped<IGeoCodingService, GoogleGeoCodingService>()
                .AddScoped<IDebitKreditNummerService, DebitKreditNummerService>()
                .AddScoped<IBankService, BankService>()
                .AddScoped<IAdresskuerzelFormatService, AdresskuerzelFormatService>()
                .AddScoped<IAdresseSuchService, AdresseSuchService>()
                .AddScoped<IAdresseService, AdresseService>();

        /// <summary>
        /// Registers the activity services, including a SQL context, rights, priority, info-entry
        /// and type services. All are scoped, so services that depend on one another within a
        /// request share the same instances.
        /// </summary>
        private static IServiceCollection AddAktivitaetServices(this IServiceCollection services)
            => services
                .AddScoped<IAktivitaetenVerknuepfungService, AktivitaetenVerknuepfungService>()
                .AddScoped<ITerminAktivitaetService, TerminAktivitaetService>()
                .AddScoped<IAktivitaetenServiceContextSql, AktivitaetenServiceContextSql>()
                .AddScoped<IAktivitaetenPropertiesService, AktivitaetenPropertiesService>()
                .AddScoped<IAktivitaetenService, AktivitaetenService>()
                .AddScoped<IAktivitaetenRueckmeldeArtService, AktivitaetenRueckmeldeArtService>()
                .AddScoped<IAktivitaetenRechtService, AktivitaetenRechtService>()
                .AddScoped<IAktivitaetenPrioService, AktivitaetenPrioService>()
                .AddScoped<IAktivitaetenInfoeintraegeService, AktivitaetenInfoEintraegeService>()
                .AddScoped<IAktivitaetenArtService, AktivitaetenArtService>();

        /// <summary>
        /// The settings and management services are registered in both modes. Only
        /// IAktivitaetenverwaltungWartungService depends on the flag.
        /// </summary>
        private static IServiceCollection AddAktivitaetenverwaltungServices(this IServiceCollection services, bool wartungV2)
        {
            // The chain's result is not assigned because it returns the same collection. The
            // method returns services explicitly at the end.
            services.AddScoped<IAktivitaetenverwaltungEinstellungService, AktivitaetenverwaltungEinstellungService>()
                .AddScoped<IAktivitaetenverwaltungService, AktivitaetenverwaltungService>();

            // Exactly one branch runs, so the interface has a single registration. With wartungV2
            // true it resolves to the Wwv2 class, and otherwise to the Wwv1 class.
            if (wartungV2) _ = services.AddScoped<IAktivitaetenverwaltungWartungService, AktivitaetenverwaltungWartungServiceWwv2>();
            else _ = services.AddScoped<IAktivitaetenverwaltungWartungService, AktivitaetenverwaltungWartungServiceWwv1>();

            // Returns the collection so the caller's fluent chain can continue.
            return services;
        }

        /// <summary>
        /// Adds the archive services that are the same in both modes, then two flag-dependent
        /// bindings. IContentTypeProvider uses ASP.NET Core's FileExtensionContentTypeProvider to
        /// map file extensions to MIME types. IArchivConstants is the one singleton in this group.
        /// </summary>
        private static IServiceCollection AddArchivServices(this IServiceCollection services, bool wartungV2)
        {
            // IBezugSucheService goes through the AddEnumerable helper with scoped lifetime rather
            // than a single AddScoped. IBezugSucheWartungService is bound to its V2 class here in
            // both modes, so the flag does not select it.
            _ = services
                .AddScoped<IAzureExchangeArchivService, AzureExchangeArchivService>()
                .AddScoped<IArchivFilenameHelper, ArchivFilenameHelper>()
                .AddScoped<IThumbnailService, ThumbnailService>()
                .AddScoped<IRevisionService, RevisionService>()
                .AddScoped<IContentTypeProvider, FileExtensionContentTypeProvider>()
                .AddEnumerable<IBezugSucheService>(ServiceLifetime.Scoped)
                .AddScoped<IBezugSucheWartungService, BezugSucheWartungServiceV2>()
                .AddScoped<IArchivUploadService, ArchivUploadService>()
                .AddScoped<IArchivServiceContextSql, ArchivServiceContextSql>()
                .AddScoped<IArchivService, ArchivService>()
                .AddScoped<IArchivRechtService, ArchivRechtService>()
                .AddScoped<IArchivEinstellungService, ArchivEinstellungService>()
                .AddSingleton<IArchivConstants, ArchivConstants>();

            // The flag selects the implementations of two interfaces together,
            // IArchivWartungService and IBezugSucheLocatorService, so the archive maintenance
            // service and the reference-search locator always come from the same maintenance
            // version.
            if (wartungV2)
            {
                // Version 2 uses ArchivWartungServiceV2 and the Wwv2 locator.
                _ = services
                    .AddScoped<IArchivWartungService, ArchivWartungServiceV2>()
                    .AddScoped<IBezugSucheLocatorService, BezugSucheLocatorServiceWwv2>();
            }
            else
            {
                // Otherwise the plain ArchivWartungService and the Wwv1 locator are used.
                _ = services
                    .AddScoped<IArchivWartungService, ArchivWartungService>()
                    .AddScoped<IBezugSucheLocatorService, BezugSucheLocatorServiceWwv1>();
            }

            // Returns the same collection so the fluent chain in AddAlvedorServices can continue.
            return services;
        }

        /// <summary>
        /// Follows the same pattern as the other flag-dependent groups. The settings and scanner
        /// services are fixed, and only the maintenance-specific scanner service depends on the
        /// flag.
        /// </summary>
        private static IServiceCollection AddArtikelScannerServices(this IServiceCollection services, bool wartungV2)
        {
            // The result is discarded because the method returns the collection itself at the end.
            _ = services
                .AddScoped<IArtikelScannerEinstellungService, ArtikelScannerEinstellungService>()
                .AddScoped<IArtikelScannerService, ArtikelScannerService>();

            // When the flag is true, IArtikelScannerWartungService resolves to the Wwv2 class.
            // When it is false, it resolves to the Wwv1 class.
            if (wartungV2) _ = services.AddScoped<IArtikelScannerWartungService, ArtikelScannerWartungServiceWwv2>();
            else _ = services.AddScoped<IArtikelScannerWartungService, ArtikelScannerWartungServiceWwv1>();

            // Returns the collection so the fluent chain can continue.
            return services;
        }

        /// <summary>
        /// Registers the reference, catalogue, article-directory and article services, all scoped.
        /// </summary>
        private static IServiceCollection AddArtikelServices(this IServiceCollection services)
            => services
                .AddScoped<IReferenzService, ReferenzService>()
                .AddScoped<IKatalogService, KatalogService>()
                .AddScoped<IArtikelVerzeichnisService, ArtikelVerzeichnisService>()
                .AddScoped<IArtikelService, ArtikelService>();

        /// <summary>
        /// IVorgangHelperService is registered here even though it serves process handling in
        /// general. Any consumer that needs it relies on this group being added.
        /// </summary>
        private static IServiceCollection AddLieferscheinAppServices(this IServiceCollection services)
            => services
                .AddScoped<IVorgangHelperService, VorgangHelperService>()
                .AddScoped<ILieferscheinService, LieferscheinService>();

        /// <summary>
        /// Registers the settings, address-helper and main service for ordering (Bestellung), each
        /// scoped.
        /// </summary>
        private static IServiceCollection AddBestellungServices(this IServiceCollection services)
            => services.AddScoped<IBestellungEinstellungService, BestellungEinstellungService>()
                    .AddScoped<IBestellungAdressHelperService, BestellungAdressHelperService>()
                    .AddScoped<IBestellungService, BestellungService>();

        /// <summary>
        /// Gathers the mobile fitter services, including the Eisbaer service, attachments, the
        /// Azure exchange, maintenance, logbook, printing, settings and article synchronisation.
        /// All are scoped.
        /// </summary>
        private static IServiceCollection AddMobilerMonteurServices(this IServiceCollection services)
            => services
                .AddScoped<IEisbaerService, EisbaerService>()
                .AddScoped<IMobilerMonteurAnhangService, MobilerMonteurAnhangService>()
                .AddScoped<IAzureExchangeMobilerMonteurService, AzureExchangeMobilerMonteurService>()
                .AddScoped<IMobilerMonteurWartungService, MobilerMonteurWartungService>()
                .AddScoped<IMobilerMonteurLogbuchService, MobilerMonteurLogbuchService>()
                .AddScoped<IMobilerMonteurDruckEinstellungService, MobilerMonteurDruckEinstellungService>()
                .AddScoped<IMobilerMonteurDruckService, MobilerMonteurDruckService>()
                .AddScoped<IMobilerMonteurEinstellungService, MobilerMonteurEinstellungService>()
                .AddScoped<IArtikelToSyncMobilerMonteurStateService, ArtikelToSyncMobilerMonteurStateService>()
                .AddScoped<IMobilerMonteurArtikelService, MobilerMonteurArtikelService>()
                .AddScoped<IMobilerMonteuerArtikelSyncSettingConverterService, MobilerMonteuerArtikelSyncSettingConverterService>()
                .AddScoped<IMobilerMonteuerArtikelSyncSettingService, MobilerMonteuerArtikelSyncSettingService>()
                .AddScoped<IMobilerMonteurArtikelsyncIndexService, MobilerMonteurArtikelsyncIndexService>()
                .AddScoped<IMobilerMonteurService, MobilerMonteurService>();

        /// <summary>
        /// Registers number-range validation, pattern and increment services, together with the
        /// services that assign numbers to orders and maintenance jobs. All are scoped.
        /// </summary>
        private static IServiceCollection AddNummernkreisServices(this IServiceCollection services)
        => services
            .AddScoped<INummernkreisValidatorService, NummernkreisValidatorService>()
            .AddScoped<IBestellungVergabeService, BestellungVergabeService>()
            .AddScoped<IWartungsauftragVergabeService, WartungsauftragVergabeService>()
            .AddScoped<INummernkreisService, NummernkreisService>()
            .AddScoped<INummernkreisPatternService, NummernkreisPatternService>()
            .AddScoped<INumberIncrementService, NumberIncrementService>();

        /// <summary>
        /// Runs first in the AddAlvedorServices chain and ends by calling
        /// AddAlvedorSecurityServices with the same callback, so license settings are registered
        /// with the rest of security. IProfileService, IClaimsService and
        /// IResourceOwnerPasswordValidator are IdentityServer4 interfaces, so these lines give
        /// IdentityServer the app's own profile, claims and password-grant logic. The claims
        /// service is transient and gets a new instance on every resolution. ICryptoConfiguration
        /// is a singleton.
        /// </summary>
        private static IServiceCollection AddSecurityServices(this IServiceCollection services, Action<LicenseSettings> securityArgs)
            => services.AddScoped<IProfileService, ProfileService>()
                    .AddScoped<IPasswordValidator, PasswordValidator>()
                    .AddScoped<IPasswordServiceSha1Managed, PasswordServiceSha1Managed>()
                    .AddScoped<IPasswordServiceFactory, PasswordServiceFactory>()
                    .AddScoped<IPasswordServiceRfc2898DeriveBytes, PasswordServiceRfc2898DeriveBytes>()
                    .AddScoped<IPasswordSecurityLevelService, PasswordSecurityLevelService>()
                    .AddScoped<IPasswordSaltService, PasswordSaltService>()
                    .AddTransient<IClaimsService, AlvedorClaimService>()
                    .AddScoped<ILicenseModuleValidator, LicenseModuleValidator>()
                    .AddScoped<ILicenseService, LicenseService>()
                    .AddScoped<ILicenseServerConnector, LicenseServerConnector>()
                    .AddSingleton<ICryptoConfiguration, CryptoConfiguration>()
                    .AddScoped<IClientLicensemodulMapper, ClientLicensemodulMapper>()
                    .AddScoped<IAuthenticationService, AuthenticationService>()
                    .AddScoped<IAccountService, AccountService>()
                    .AddScoped<IResourceOwnerPasswordValidator, ResourceOwnerPasswordValidator>()
                    .AddAlvedorSecurityServices(securityArgs);

        /// <summary>
        /// Registers the project traffic-light service and its settings service.
        /// </summary>
        private static IServiceCollection AddProjektampelServices(this IServiceCollection services)
            => services.AddScoped<IProjektampelService, ProjektampelService>()
                    .AddScoped<IProjektampelEinstellungService, ProjektampelEinstellungService>();

        /// <summary>
        /// Registers the appointment service and its rights service.
        /// </summary>
        private static IServiceCollection AddTermineServices(this IServiceCollection services)
            => services
                .AddScoped<ITerminService, TerminService>()
                .AddScoped<ITerminRechtService, TerminRechtService>();

        /// <summary>
        /// Most search services are fixed for both modes. The flag selects the maintenance plant
        /// search, the maintenance job search and the locator as a set.
        /// </summary>
        private static IServiceCollection AddVorgangssucheServices(this IServiceCollection services, bool wartungV2)
        {
            // The framework-contract (Rahmen) and group (Gruppe) searches are bound to Wwv2
            // classes here in both modes. IVorgangSucheService goes through the AddEnumerable
            // helper with scoped lifetime.
            _ = services
                .AddScoped<IVorgangSucheBestellService, VorgangSucheBestellungService>()
                .AddScoped<IVorgangSucheWartungRahmenAnlageService, VorgangSucheWwv2WartungRahmenService>()
                .AddScoped<IVorgangSucheWartungGruppenAnlageService, VorgangSucheWwv2WartungGruppeService>()
                .AddEnumerable<IVorgangSucheService>(ServiceLifetime.Scoped)
                .AddScoped<IVorgangSucheProjektService, VorgangSucheProjektService>()
                .AddScoped<IVorgangSucheRegieService, VorgangSucheRegieService>()
                .AddScoped<IVorgangSucheAdresseHelperService, VorgangSucheAdresseHelperService>();

            // Binding the three interfaces together keeps the locator matched with the plant and
            // job searches of the same maintenance version.
            if (wartungV2)
            {
                // Version 2 uses the Wwv2 plant search, the Wwv2 job search and the Wwv2 locator.
                _ = services
                    .AddScoped<IVorgangSucheWartungAnlageService, VorgangSucheWwv2WartungAnlageService>()
                    .AddScoped<IVorgangSucheWartungAuftragService, VorgangSucheWwv2WartauftragService>()
                    .AddScoped<IVorgangSucheLocatorService, VorgangSucheLocatorServiceWwv2>();
            }
            else
            {
                // Otherwise the unsuffixed plant and job searches and the Wwv1 locator are used.
                _ = services
                    .AddScoped<IVorgangSucheWartungAnlageService, VorgangSucheWartungAnlageService>()
                    .AddScoped<IVorgangSucheWartungAuftragService, VorgangSucheWartungAuftragService>()
                    .AddScoped<IVorgangSucheLocatorService, VorgangSucheLocatorServiceWwv1>();
            }

            // Returns the collection so the fluent chain can continue.
            return services;
        }

        /// <summary>
        /// Takes no flag, so these maintenance services are the same in both modes. IWartungService
        /// is fully qualified so it binds to the class in the Wartungswesen namespace.
        /// IWartungSpezialSucheService goes through the AddEnumerable helper with scoped lifetime,
        /// next to the locator that works with it.
        /// </summary>
        private static IServiceCollection AddWartungServices(this IServiceCollection services)
            => services
                .AddScoped<IWartungAdressService, WartungAdressService>()
                .AddScoped<IWartungAktuelleEintraegeService, WartungAktuelleEintraegeService>()
                .AddScoped<IWartungAntrittPrioritaetService, WartungAntrittPrioritaetService>()
                .AddScoped<IWartungAuftragService, WartungAuftragService>()
                .AddScoped<IWartungsAuftragDruckService, WartungsAuftragDruckService>()
                .AddScoped<IWartungEinstellungService, WartungEinstellungService>()
                .AddScoped<IWartungGeraeteMaskenService, WartungGeraeteMaskenService>()
                .AddScoped<IWartungGeraeteService, WartungGeraeteService>()
                .AddScoped<IWartungInfosAnzahlService, WartungsInfosAnzahlService>()
                .AddScoped<IWartungIntervallService, WartungIntervallService>()
                .AddScoped<IWartungLockService, WartungLockService>()
                .AddScoped<IWartungLogbuchService, WartungLogbuchService>()
                .AddScoped<IWartungMessdatenService, WartungMessdatenService>()
                .AddScoped<IWartungProjektService, WartungProjektService>()
                .AddScoped<IWartungRaumbuchService, WartungRaumbuchService>()
                .AddScoped<IWartungService, Services.Wartungswesen.WartungService>()
                .AddEnumerable<IWartungSpezialSucheService>(ServiceLifetime.Scoped)
                .AddScoped<IWartungSpezialSucheLocatorService, WartungSpezialSucheLocatorService>()
                .AddScoped<IWartungVorschauService, WartungVorschauService>()
                .AddScoped<IVertragStatusHelper, VertragStatusHelper>()
                .AddScoped<IWartungVertragService, WartungVertragService>();

        /// <summary>
        /// Registers time recording, working-time calculation, time accounts, validation and the
        /// MfrConnect service. Only the maintenance-specific time recording service depends on the
        /// flag.
        /// </summary>
        private static IServiceCollection AddZeiterfassungServices(this IServiceCollection services, bool wartungV2)
        {
            // The result is discarded because the method returns the collection explicitly at the
            // end.
            _ = services
                .AddScoped<IRegelarbeitzeitService, RegelarbeitzeitService>()
                .AddScoped<IRegelarbeitszeitBerechnungService, RegelarbeitszeitBerechnungService>()
                .AddScoped<IZeiterfassungService, ZeiterfassungService>()
                .AddScoped<IZeiterfassungEinstellungService, ZeiterfassungEinstellungService>()
                .AddScoped<IZeiterfassungFavoritenService, ZeiterfassungFavoritenService>()
                .AddScoped<IZeitkontoService, ZeitkontoService>()
                .AddScoped<IMfrConnectService, MfrConnectService>()
                .AddScoped<IZeiterfassungHelperService, ZeiterfassungHelperService>()
                .AddScoped<IZeiterfassungValidationService, ZeiterfassungValidationService>();

            // When the flag is true, IZeiterfassungWartungService resolves to the Wwv2 class. When
            // it is false, it resolves to the Wwv1 class.
            if (wartungV2) _ = services.AddScoped<IZeiterfassungWartungService, ZeiterfassungWartungServiceWwv2>();
            else _ = services.AddScoped<IZeiterfassungWartungService, ZeiterfassungWartungServiceWwv1>();

            // Returns the collection so the fluent chain can continue.
            return services;
        }

        /// <summary>
        /// Uses a block body because the chain ends in AddOptions, which returns an OptionsBuilder
        /// rather than the IServiceCollection the caller needs.
        /// </summary>
        private static IServiceCollection AddSmsServices(this IServiceCollection services)
        {
            // ILorneLioClient is built by a factory, so each scope gets a new
            // AlvedorSmsLorneLioClient set to the ServiceSoap12 endpoint configuration.
            // BindConfiguration binds the "SMS" configuration section to SmsServiceOptions. If
            // that section is missing, the options keep their default values.
            _ = services
                .AddScoped<ISmsService, SmsService>()
                .AddScoped<ILorneLioClient>(_ => new AlvedorSmsLorneLioClient(AlvedorSmsLorneLioClient.EndpointConfiguration.ServiceSoap12))
                .AddOptions<SmsServiceOptions>().BindConfiguration("SMS");

            // Returns services explicitly, since the last call in the chain returned the options
            // builder.
            return services;
        }

        /// <summary>
        /// Last group in the chain. It registers the HalloPetra service and the phone number
        /// service, both scoped.
        /// </summary>
        private static IServiceCollection AddHalloPetraServices(this IServiceCollection services)
            => services
                .AddScoped<IHalloPetraService, HalloPetraService>()
                .AddScoped<ITelefonnummerService, TelefonnummerService>();
    }
}
