/*
 * Integration tests that talk to the host from IdentityHostFixture over HTTP and through its
 * service provider. IClassFixture gives all tests one fixture, so they share the seeded databases,
 * the license stub's output and any grant one of them stores. They cover discovery, the password
 * grant against a stored user and the license server, persisted grants, relay redirect validation,
 * repeated migration and the AutoMapper version the stores run with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using IdentityServer4.Validation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using PersistedGrantDbContext = Alvedor.Identity.Storage.Database.PersistedGrantDbContext;

namespace Alvedor.Identity.Storage.Tests;

public class IdentityHostTests : IClassFixture<IdentityHostFixture>
{
    private readonly IdentityHostFixture _host;

    public IdentityHostTests(IdentityHostFixture host) => _host = host;

    /// <summary>
    /// Both paths must report the relay Authority as issuer and as the base of the token endpoint,
    /// not the localhost address the request went to.
    /// </summary>
    [Theory]
    [InlineData("/.well-known/openid-configuration")]
    [InlineData("/relay/link1/pwa/.well-known/openid-configuration")]
    public async Task DiscoveryAnswersAtTheRootAndUnderTheRelayBasePath(string path)
    {
        using HttpResponseMessage response = await _host.Http.GetAsync(path);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        using JsonDocument document = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
        Assert.Equal(_host.Authority, document.RootElement.GetProperty("issuer").GetString());
        Assert.Equal(_host.Authority + "/connect/token", document.RootElement.GetProperty("token_endpoint").GetString());
        // aus der Datenbank über den Resource-Store (IdentityServer4.EntityFramework-Profile, AutoMapper 9)
        string[] scopes = document.RootElement.GetProperty("scopes_supported").EnumerateArray().Select(s => s.GetString()).ToArray();
        Assert.Contains("openid", scopes);
        Assert.Contains(IdentityHostFixture.ApiScope, scopes);
    }

    /// <summary>
    /// With the right password, the login gets past the password check and the license stub refuses
    /// it with 403. A wrong password fails first, so the stub logs nothing new. StartsWith is used
    /// because the description goes on after the expected start.
    /// </summary>
    [Theory]
    [InlineData(IdentityHostFixture.Password, "Der Lizenzserver hat die Lizenz verweigert (403", true)]
    [InlineData("falsch", "Password not correct.", false)]
    public async Task PasswordGrantForAStoredUserIsRefused(string password, string reason, bool licenceServerAsked)
    {
        // The stub is shared by all tests, so only the growth of its "refused" lines shows whether
        // this request reached it.
        int requestsBefore = _host.LicenseServer.Output.Count(l => l.Contains("refused"));

        using HttpResponseMessage response = await _host.Http.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password",
            ["client_id"] = IdentityHostFixture.ClientId,
            ["scope"] = IdentityHostFixture.ApiScope,
            ["username"] = IdentityHostFixture.UserName,
            ["password"] = password
        }));

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        using JsonDocument document = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
        Assert.Equal("invalid_grant", document.RootElement.GetProperty("error").GetString());
        Assert.StartsWith(reason, document.RootElement.GetProperty("error_description").GetString());
        Assert.Equal(licenceServerAsked, _host.LicenseServer.Output.Count(l => l.Contains("refused")) > requestsBefore);
    }

    [Fact]
    public async Task PersistedGrantIsStoredAndReadBackThroughPersistedGrantDbContext()
    {
        var grant = new PersistedGrant
        {
            Key = "grant-1", Type = "refresh_token", ClientId = IdentityHostFixture.ClientId, SubjectId = "subject-1",
            CreationTime = new DateTime(2026, 12, 1, 8, 0, 0), Expiration = new DateTime(2026, 12, 31, 8, 0, 0), Data = "{\"Lifetime\":2592000}"
        };
        // Storing and reading use separate scopes, so the read has to come from the database and
        // not from the first scope's tracked entity.
        using (IServiceScope scope = _host.Host.Services.CreateScope())
        {
            await scope.ServiceProvider.GetRequiredService<IPersistedGrantStore>().StoreAsync(grant);
        }

        using (IServiceScope scope = _host.Host.Services.CreateScope())
        {
            var stored = await scope.ServiceProvider.GetRequiredService<PersistedGrantDbContext>().PersistedGrants.SingleAsync(g => g.Key == "grant-1");
            Assert.Equal((grant.Type, grant.ClientId, grant.SubjectId, grant.Expiration, grant.Data),
                (stored.Type, stored.ClientId, stored.SubjectId, stored.Expiration, stored.Data));
            // The row is checked column by column through the context, then read back through the
            // store to check the mapping in both directions.
            PersistedGrant readBack = await scope.ServiceProvider.GetRequiredService<IPersistedGrantStore>().GetAsync("grant-1");
            Assert.Equal(grant.Data, readBack.Data);
        }
    }

    [Theory]
    [InlineData("http://127.0.0.1:{0}/relay/link1/app/callback", true)]
    [InlineData("http://evil.example:{0}/relay/link1/app/callback", false)]
    [InlineData("http://127.0.0.1:{0}/relay/link2/app/callback", false)]
    [InlineData("https://127.0.0.1:{0}/relay/link1/app/callback", false)]
    public async Task RedirectUriValidatorAcceptsRelayHostRedirectsOnly(string redirectUri, bool valid)
    {
        using IServiceScope scope = _host.Host.Services.CreateScope();
        var validator = scope.ServiceProvider.GetRequiredService<IRedirectUriValidator>();
        string uri = string.Format(redirectUri, _host.RelayPort);
        var client = new Client { ClientId = IdentityHostFixture.ClientId };

        Assert.Equal(valid, await validator.IsRedirectUriValidAsync(uri, client));
        Assert.Equal(valid, await validator.IsPostLogoutRedirectUriValidAsync(uri, client));
    }

    [Fact]
    public async Task MigratingAgainLeavesTheExistingIdentityDatabaseAsItIs()
    {
        // Migrates the already migrated in-memory identity database a second time. The seeded
        // client must still be there, with only its password grant.
        _host.Host.Services.MigrateAllIdentityDbContexts();

        using IServiceScope scope = _host.Host.Services.CreateScope();
        Client client = await scope.ServiceProvider.GetRequiredService<IClientStore>().FindClientByIdAsync(IdentityHostFixture.ClientId);
        Assert.Equal(new[] { "password" }, client.AllowedGrantTypes);
    }

    [Fact]
    public void StoresRunWithTheAutoMapperVersionTheProgramLoads()
    {
        // 006 lädt AutoMapper über 004 und IdentityServer4.EntityFramework; die Tests oben laufen mit genau dieser Version
        string programDeps = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Alvedor.Api.Svc.deps.json"));
        Assert.Contains("\"AutoMapper/9.0.0\"", programDeps);
        Assert.Equal(new Version(9, 0, 0, 0), typeof(global::AutoMapper.IMapper).Assembly.GetName().Version);
    }
}
