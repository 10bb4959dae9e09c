/*
 * Tests of the model container built from TestSettings. Each test either swaps the provider to
 * SQLite through SqliteTestHelper, with the schema created up front, or leaves it as configured to
 * check tenant resolution and connection strings. Writes and reads use separate scopes, so each
 * read goes through a fresh context instead of the first context's tracked entities. The tenant
 * comes from the query string of an HttpContext that is placed in IHttpContextAccessor before the
 * context or helpers are resolved in that scope. Both helpers hold per-instance state, which
 * Dispose releases.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Alvedor.Api.Model.Tests;

public sealed class AlvedorModelTests : IDisposable
{
    private readonly TestSettings _settings = new();
    private readonly SqliteTestHelper _sqlite = new();

    /// <summary>
    /// Builds the provider from the swapped services and runs EnsureCreated once in a short-lived
    /// scope, so every later scope finds the tables. The caller owns and disposes the returned
    /// provider.
    /// </summary>
    private ServiceProvider SqliteProvider(bool wartungV2 = false)
    {
        var provider = _sqlite.SwapToSqlite<IAlvedorContext>(_settings.Services(wartungV2)).BuildServiceProvider();
        using var scope = provider.CreateScope();
        scope.ServiceProvider.GetRequiredService<IAlvedorContext>().Database.EnsureCreated();
        return provider;
    }

    /// <summary>
    /// The HttpContext has to be on the accessor of this scope before any tenant-dependent service
    /// is resolved from it. A null tenant leaves the query string empty, and the tests expect that
    /// to give the paths of the tenant with id default.
    /// </summary>
    private static IServiceScope ScopeForMandant(IServiceProvider provider, string mandant)
    {
        var scope = provider.CreateScope();
        var context = new DefaultHttpContext();
        if (mandant != null)
        {
            context.Request.QueryString = new QueryString("?mandant=" + mandant);
        }

        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
        return scope;
    }

    /// <summary>
    /// The same V2 entity is stored in both modes. Without WartungV2 it reads back with Vorgangsart
    /// NichtZugewiesen, with it as Wartung, and its type stays MontJournWartungAuftragV2 in both.
    /// </summary>
    [Theory]
    [InlineData(false, Vorgangsart.NichtZugewiesen)]
    [InlineData(true, Vorgangsart.Wartung)]
    public async Task ModelBuildsAndSavesInBothWartungModes(bool wartungV2, Vorgangsart gespeichert)
    {
        using var provider = SqliteProvider(wartungV2);
        using (var scope = provider.CreateScope())
        {
            var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
            ctx.AdrBanken.Add(new AdrBanken { BankId = 3, Bank = "Sparkasse" });
            ctx.MontJourn.Add(new MontJournWartungAuftragV2 { Montageauftragsnummer = "MA-1", Status = Status.Erzeugt });
            await ctx.SaveChangesAsync();
        }

        // A second scope gives a new context, so the values below come from the database and not
        // from tracked instances.
        using (var scope = provider.CreateScope())
        {
            var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
            Assert.Equal("Sparkasse", (await ctx.AdrBanken.SingleAsync(b => b.BankId == 3)).Bank);
            var auftrag = await ctx.MontJourn.SingleAsync();
            Assert.IsType<MontJournWartungAuftragV2>(auftrag);
            Assert.Equal(gespeichert, auftrag.Vorgangsart);
        }
    }

    [Fact]
    public async Task RawQueriesRunOnTheNonSqlServerPath()
    {
        using var provider = SqliteProvider();
        using var scope = provider.CreateScope();
        var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        // On an empty table the next bank id is expected to be 0.
        Assert.Equal(0, await ctx.GetNextBankIdAsync());

        ctx.AdrBanken.AddRange(new AdrBanken { BankId = 7 }, new AdrBanken { BankId = 2 });
        ctx.AdrOrte.Add(new AdrOrte { OrtId = 12 });
        ctx.WartungVorschau.AddRange(new WartungVorschau { AnlageNr = "A1" }, new WartungVorschau { AnlageNr = "A2" });
        await ctx.SaveChangesAsync();

        // After ids 7 and 2 the result is 7, which is the current maximum and not the maximum plus
        // one. The truncate reports the two deleted rows.
        Assert.Equal(7, await ctx.GetNextBankIdAsync());
        Assert.Equal(12, await ctx.GetNextOrtIdAsync());
        Assert.Equal(2, await ctx.TruncateWartungVorschauAsync());
        Assert.Empty(await ctx.WartungVorschau.AsNoTracking().ToListAsync());
    }

    [Fact]
    public async Task PrioritaetIconsRoundTrip()
    {
        // A data URL is stored as a string and must come back unchanged after a save and a read in
        // a new scope.
        string icon = "data:image/jpg;base64," + Convert.ToBase64String(new byte[] { 10, 16, 160, 255 });
        using var provider = SqliteProvider();
        using (var scope = provider.CreateScope())
        {
            var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
            ctx.WflowPrioritaeten.Add(new WflowPrioritaeten { PrioritaetenId = 1, Icon = icon });
            await ctx.SaveChangesAsync();
        }

        using (var scope = provider.CreateScope())
        {
            var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
            Assert.Equal(icon, (await ctx.WflowPrioritaeten.SingleAsync()).Icon);
        }
    }

    [Theory]
    [InlineData(null, "srv1", "ALV_Adressen", "u1", "p1")]
    [InlineData("firma2", "srv2", "F2_Adressen", "u2", "p2")]
    public void TenantFromQueryGivesItsConnectionAndDatabaseName(string mandant, string server, string db, string user, string pw)
    {
        // This provider is not swapped to SQLite, so the context stays on SQL Server. It takes its
        // connection from the tenant's Adressen path, which splits at '|' into server, database,
        // an empty field, user and password; for firma2 that gives srv2, F2_Adressen, u2 and p2.
        using var provider = _settings.Services(false).BuildServiceProvider();
        using var scope = ScopeForMandant(provider, mandant);
        var sp = scope.ServiceProvider;

        // Table names are qualified with the tenant's database and an empty schema, so AdrBanken
        // becomes a three-part name in that database.
        Assert.Equal($"[{db}]..", sp.GetRequiredService<IDbConnectionStringHelper>().GetDbNameMitStandardSchema("adrbanken"));
        Assert.Equal($"[{db}]..[AdrBanken]", sp.GetRequiredService<ISqlGenerationHelper>().DelimitIdentifier("AdrBanken", null));
        var database = sp.GetRequiredService<IAlvedorContext>().Database;
        Assert.True(database.IsSqlServer());
        Assert.Equal($"server={server};database={db};user={user};password={pw};TrustServerCertificate=True;Encrypt=true;", database.GetConnectionString());
    }

    [Fact]
    public void ValidatorDropsTenantWithoutSqlPathsAndTakesUserDbFromIni()
    {
        // der Pfad der Benutzerdatenbank in der bnContrl.ini hat keinen Anmeldeteil: er kommt aus der Einstellung DatabaseLoginSuffix
        using var provider = _settings.Services(false).BuildServiceProvider();
        // The access tenant has only a file path for Adressen, so the validator drops it and any
        // lookup of its databases fails.
        using var scope = ScopeForMandant(provider, "access");
        var helper = scope.ServiceProvider.GetRequiredService<IDbConnectionStringHelper>();

        Assert.Throws<AlvedorServerConfigurationException>(() => helper.GetDbName("adrbanken"));
        // The identity connection takes its server from the ini's ALVEDORUser entry and its login
        // from DatabaseLoginSuffix. The expected database name is IdentitySrv, not the one in that
        // entry.
        Assert.Equal("server=srvUser;database=IdentitySrv;user=dbadmin;password=geheim;TrustServerCertificate=True;Encrypt=true;",
            helper.GetIdentityConnectionString());
    }

    [Fact]
    public void ArtikelModelResolves()
    {
        // The Artikel model registers on top of the same services and must resolve its context
        // factory inside a scope.
        using var provider = _settings.Services(false).AddAlvedorArtikelModel().BuildServiceProvider();
        using var scope = provider.CreateScope();
        Assert.NotNull(scope.ServiceProvider.GetRequiredService<IArtikelDbContextFactory>());
    }

    public void Dispose()
    {
        // Releases the SQLite helper first, then deletes the temporary settings folder.
        _sqlite.Dispose();
        _settings.Dispose();
    }
}
