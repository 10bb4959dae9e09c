using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Alvedor.Api.Model;

/// <summary>
/// Optionen für <see cref="AlvedorModelServiceCollectionExtensions.AddAlvedorModel"/>
/// </summary>
public class AlvedorModelOptions
{
    /// <summary>Wartungswesen V2 aktiv (bnContrl.ini [ALVEDOR] WartungV2=1)</summary>
    public bool WartungV2 { get; set; }
}

/// <summary>
/// Registers the model services and the context; must run once per container, since most services
/// here are added with Add rather than TryAdd.
/// </summary>
public static class AlvedorModelServiceCollectionExtensions
{
    /// <summary>
    /// Registriert den ALVEDOR-Datenbankkontext (SQL Server; Tabellen als [Datenbank]..Tabelle des Mandanten) und seine Dienste.
    /// </summary>
    public static IServiceCollection AddAlvedorModel(this IServiceCollection services, Action<AlvedorModelOptions> configure)
    {
        var options = new AlvedorModelOptions();
        // configure may be null; the options then keep their defaults, so WartungV2 stays false.
        configure?.Invoke(options);

        services.AddHttpContextAccessor();
        // TryAdd keeps an IIniHelper the caller registered before this call.
        services.TryAddTransient<IIniHelper, IniHelper>();
        // The option value is copied into this one instance at registration; later changes to the
        // options object do not reach it.
        services.AddSingleton<IWartungServiceV2>(new WartungServiceV2 { WartungV2 = options.WartungV2 });
        services.AddSingleton<IBnSettingsConfiguration, BnSettingsConfiguration>();
        services.AddSingleton<IMandantValidator, MandantValidator>();
        services.AddSingleton<IConfigParser, ConfigParser>();
        services.AddSingleton<IDbConnectionStringHelper, DbConnectionStringHelper>();
        services.AddSingleton<IAlvedorConnectionInterceptor, AlvedorConnectionInterceptor>();

        // vor den EF-Diensten, die sonst einen größenbegrenzten IMemoryCache in den Anwendungscontainer bringen
        services.AddMemoryCache();
        // EF-Dienste im Anwendungscontainer, damit die Ersatzdienste IDbConnectionStringHelper bekommen
        services.AddEntityFrameworkSqlServer();
        // Replace only finds the descriptors that AddEntityFrameworkSqlServer added, so these two
        // lines must follow it.
        services.Replace(ServiceDescriptor.Singleton<ISqlGenerationHelper, AlvedorSqlServerSqlGenerationHelper>());
        services.Replace(ServiceDescriptor.Scoped<IQueryContextFactory, AlvedorRelationalQueryContextFactory>());

        services.AddDbContext<IAlvedorContext, AlvedorContext>((sp, builder) =>
        {
            var helper = sp.GetRequiredService<IDbConnectionStringHelper>();
            var connectionString = helper.BuildStandardSqlConnectionString(helper.GetDatenbankPfadForDbFamily(DatabaseFamily.Adressen));
            // UseInternalServiceProvider(sp) makes EF resolve its services, including the two
            // replacements, from the application container.
            builder.UseSqlServer(connectionString).UseInternalServiceProvider(sp);
        });

        return services;
    }
}
