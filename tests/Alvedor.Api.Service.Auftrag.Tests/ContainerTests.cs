/*
 * This test builds the service container from the program's registrations plus the identity server
 * setup, with build and scope validation switched on, and runs once per maintenance mode. Inside a
 * scope it installs a fake signed-in HTTP request. It then resolves every non-open-generic
 * registered service type and collects all failures, so one run reports every broken registration.
 * It then checks the enumerable registrations and that the mode switch changes the Zeiterfassung
 * implementation but not the IWartungService type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Alvedor.Api.Web.Dtos;
using Alvedor.Identity.Storage;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Alvedor.Api.Service.Auftrag.Tests;

/// <summary>
/// Der Container der Programmregistrierungen baut mit ValidateOnBuild und ValidateScopes, in beiden Modi des Wartungswesens,
/// und jeder registrierte Dienst lässt sich in einem Scope (angemeldeter Benutzer) auflösen.
/// </summary>
public sealed class ContainerTests
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ContainerBautMitValidierungUndLoestJedenRegistriertenDienstAuf(bool wartungV2)
    {
        // wie der Web-Host (006 Alvedor.Api.Host): die Programmregistrierungen und der Identity-Server mit seinen Kontexten
        using var host = new AuftragTestHost(wartungV2,
            replace: s => s.AddAlvedorIdentityServer(new DtoRelayConfig { AuthorityUrl = "https://localhost", AuthorityUrlComputed = "https://localhost" }),
            options: new ServiceProviderOptions { ValidateOnBuild = true, ValidateScopes = true });

        // The scope is needed because ValidateScopes forbids resolving scoped services from the
        // root provider.
        using var scope = host.Provider.CreateScope();
        // The claim benutzername and the query parameter mandant give services that read the
        // current user or client from the request a value to work with. Without them, such
        // services would fail to resolve or be constructed with missing data.
        var httpContext = new DefaultHttpContext { User = new ClaimsPrincipal(new ClaimsIdentity([new Claim("benutzername", "ADMIN")], "test")) };
        httpContext.Request.QueryString = new QueryString("?mandant=" + AuftragTestHost.Mandant);
        // The context is set through the scope's accessor before any service is resolved, so
        // services created afterwards see it.
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = httpContext;

        var fehler = new List<string>();
        // Open generic types cannot be resolved without type arguments. Distinct ensures a type
        // registered several times is checked once, and GetServices then covers all of its
        // registrations.
        var typen = host.RegistrierteServices
            .Select(d => d.ServiceType)
            .Where(t => !t.ContainsGenericParameters)
            .Distinct()
            .ToList();
        foreach (var typ in typen)
        {
            try
            {
                var alle = scope.ServiceProvider.GetServices(typ).ToList();
                // An empty result or a null entry also counts as a failure, not just an exception.
                if (alle.Count == 0 || alle.Any(s => s is null)) fehler.Add($"{typ.FullName}: nicht aufgelöst");
            }
            catch (Exception e)
            {
                // The exception is recorded instead of rethrown, so the loop continues and the
                // final message lists every failing type.
                fehler.Add($"{typ.FullName}: {e.GetType().Name}: {e.Message}");
            }
        }

        // The failures are joined one per line into the assertion message.
        Assert.True(fehler.Count == 0, string.Join(Environment.NewLine, fehler));
        // AddEnumerable: alle Suchen der Vorgangssuche und der Spezialsuche des Wartungswesens
        Assert.True(scope.ServiceProvider.GetServices<IVorgangSucheService>().Count() >= 10);
        Assert.True(scope.ServiceProvider.GetServices<IWartungSpezialSucheService>().Count() >= 4);

        // die Wartungsversion bestimmt die Implementierungen
        Assert.Equal(wartungV2, scope.ServiceProvider.GetRequiredService<IZeiterfassungWartungService>().GetWartungsVersionV2());
        // The same WartungService type is expected in both modes, while
        // IZeiterfassungWartungService reports the mode.
        Assert.Equal("Alvedor.Api.Service.Services.Wartungswesen.WartungService", scope.ServiceProvider.GetRequiredService<IWartungService>().GetType().FullName);
    }
}
