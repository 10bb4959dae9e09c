using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

/// <summary>
/// Extensions für die <see cref="IServiceCollection"/> Klasse welche das Laden der benötigen Service Klassen für die Vorgangsanzeige implementiert.
/// </summary>
internal static class VorgangAnzeigeCollectionExtensions
{
    /// <summary>
    /// Fügt alle von der Vorgangsanzeige benötigten Service Klassen der <see cref="IServiceCollection"/> hinzu.
    /// </summary>   
    /// <param name="services"></param>
    /// <param name="wartungV2">
    /// <para>Flag um zwischen der Version in der Vorgangsanzeige generell und in der alten Version der Wartung</para>
    /// <para>bzw. im neuen Beleg-Verwaltung unterscheiden zu können.</para>
    /// <para>Dieses Flag wird benötigt um zwischen aktuellem und veraltetem Code zu unterscheiden.</para>
    /// </param>
    /// <returns></returns>
    public static IServiceCollection AddVorgangAnzeige(this IServiceCollection services, bool wartungV2)
    {
        // The services are scoped, so each scope gets its own instances.
        services.AddScoped<IVorgangAnzeigeService, VorgangAnzeigeService>()
                .AddScoped<IVorgangAnzeigeTableService, VorgangAnzeigeTableService>()
                .AddScoped<IVorgangAnzeigeHelperService, VorgangAnzeigeHelperService>()
                .AddScoped<IVorgangAnzeigeProjektService, VorgangAnzeigeProjektService>()
                .AddScoped<IVorgangAnzeigeRegieService, VorgangAnzeigeRegieService>()
                .AddSingleton<DtoVorgangInfoOptions>(_ => new DtoVorgangInfoOptions() { WartungV2 = wartungV2 })
                .AddScoped<IVorgangInfoService, VorgangInfoService>()
                .AddEnumerable<IVorgangInfoBase>(ServiceLifetime.Scoped);

        // Exactly one maintenance implementation is registered for IVorgangAnzeigeWartungService.
        // The flag decides between V1 and V2.
        if (!wartungV2)
        {
            services.AddScoped<IVorgangAnzeigeWartungService, VorgangAnzeigeWartungV1Service>();
        }
        else
        {
            services.AddScoped<IVorgangAnzeigeWartungService, VorgangAnzeigeWartungV2Service>();
        }

        // These registrations come after the maintenance branch but do not depend on it.
        services.AddScoped<IVorgangAnzeigeBestellungService, VorgangAnzeigeBestellungService>()
                .AddScoped<IVorgangAnzeigeAngebotService, VorgangAnzeigeAngebotService>()
                .AddScoped<IVorgangAnzeigeRechnungService, VorgangAnzeigeRechnungService>()
                .AddScoped<IVorgangAnzeigeMontageauftragService, VorgangAnzeigeMontageauftragService>()
                .AddScoped<IVorgangAnzeigeEingangsrechnungService, VorgangAnzeigeEingangsrechnungService>()
                .AddScoped<IVorgangAnzeigeKalkulationUebersichtService, VorgangAnzeigeKalkulationUebersichtService>();

        return services;
    }
}
