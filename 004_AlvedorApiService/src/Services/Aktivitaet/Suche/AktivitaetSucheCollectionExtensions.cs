/*
 * Registers the Aktivitaet search service, its helper factory and two search helper services as
 * scoped dependency injection services.
 */
using Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Services.Aktivitaet.Suche;

internal static class AktivitaetenSucheCollectionExtensions
{
	/// <summary>
	/// Returns the same collection so further registrations can be chained; scoped lifetime gives
	/// one shared instance of each service per scope.
	/// </summary>
	internal static IServiceCollection AddAktivitaetSucheServices(
		this IServiceCollection services)
		=> services
			.AddScoped<IAktivitaetenverwaltungSucheService, AktivitaetenverwaltungSucheService>()
			.AddScoped<IAktivitaetenSucheHelperFactoryService, AktivitaetenSucheHelperFactoryService>()
			.AddScoped<IAktivitaetenSucheDirectSearchHelperService, AktivitaetenSucheDirectSearchHelperService>()
			.AddScoped<IAktivitaetenSucheElasticSearchHelperService, AktivitaetenSucheElasticSearchHelperService>();
}
