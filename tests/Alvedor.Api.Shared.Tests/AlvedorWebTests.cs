/*
 * Tests the web extensions that parse stored VB6 setting text into bool and int values. It also
 * checks that AddAlvedorWebCollection registers what its callers resolve.
 */
using System.Net.Http;
using Alvedor.Api.Web;
using Alvedor.Api.Web.Contracts;
using Alvedor.Api.Web.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Alvedor.Api.Shared.Tests;

public class AlvedorWebTests
{
    /// <summary>
    /// Registry-Werte der VB6-Einstellungen: nur "Wahr" ist wahr; Zahlen mit Vorgabewert.
    /// </summary>
    [Theory]
    [InlineData("Wahr", true)]
    [InlineData("wahr", true)]
    [InlineData("Falsch", false)]
    [InlineData("True", false)]
    [InlineData(null, false)]
    public void Vb6_Wahrheitswert(string wert, bool erwartet)
    {
        // Called as an extension on a string that may be null. Both "Wahr" and "wahr" give true,
        // while the English "True" gives false.
        Assert.Equal(erwartet, wert.ConvertVb6ValueToBool());
    }

    [Theory]
    [InlineData("3128", 3128)]
    [InlineData("", 8080)]
    [InlineData(null, 8080)]
    [InlineData("Port", 8080)]
    public void Zahl_mit_Vorgabewert(string wert, int erwartet)
    {
        // The fallback 8080 comes back for empty, null and non-numeric text, and a numeric string
        // is parsed as it stands.
        Assert.Equal(erwartet, wert.ConvertToInt(8080));
    }

    /// <summary>
    /// 006 holt IHttpConnect und IRelayConnectService; der benannte HttpClient baut seinen Handler
    /// mit Zugangsdaten und Proxy aus der Registry (ohne Eintrag: kein Proxy).
    /// </summary>
    [Fact]
    public void AddAlvedorWebCollection_loest_auf_was_Aufrufer_brauchen()
    {
        // Logging and an empty IConfiguration are added before the web collection, so these base
        // services exist when validation runs at build time.
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        services.AddAlvedorWebCollection();

        // ValidateOnBuild makes BuildServiceProvider throw if any registration cannot be
        // constructed. ValidateScopes rejects scoped services taken from the root, so the two
        // services are resolved from a scope.
        using var provider = services.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true, ValidateScopes = true });
        using var scope = provider.CreateScope();
        Assert.NotNull(scope.ServiceProvider.GetRequiredService<IHttpConnect>());
        Assert.NotNull(scope.ServiceProvider.GetRequiredService<IRelayConnectService>());
        // The named client is created from the root provider's IHttpClientFactory under
        // IHttpConnect.HttpClientName, which builds the handler registered for that name.
        using var client = provider.GetRequiredService<IHttpClientFactory>().CreateClient(IHttpConnect.HttpClientName);
        Assert.NotNull(client);
    }
}
