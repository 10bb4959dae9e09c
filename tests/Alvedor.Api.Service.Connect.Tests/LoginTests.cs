/*
 * Checks password hashing and the resource-owner login, each case on a fresh host. The row
 * "Sicheres Passwort Pflicht" selects the hash algorithm. A login fails either on the password or,
 * with the right one, on the license. Both ways it must end as invalid_grant and leave the
 * failed-login counter at the expected value.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Service.Enums.Security;
using Alvedor.Api.Service.Security.Contracts;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Alvedor.Api.Service.Connect.Tests;

[Collection(ConnectCollection.Name)]
public sealed class LoginTests(ConnectServers servers)
{
    private const string Passwort = "Sommer-2024!";

    /// <summary>
    /// A missing setting row and "false" both yield the SHA-1 service; only "true" selects
    /// Rfc2898DeriveBytes.
    /// </summary>
    [Theory]
    [InlineData(null, PasswordServiceVersion.Sha1Managed)]
    [InlineData("false", PasswordServiceVersion.Sha1Managed)]
    [InlineData("true", PasswordServiceVersion.Rfc2898DeriveBytes)]
    public async Task PasswordServicesHashAndVerify(string sicheresPasswort, PasswordServiceVersion erwartet)
    {
        using var host = new ConnectTestHost(servers);
        if (sicheresPasswort != null)
        {
            await host.SeedAsync(ctx => ctx.LogGrunddaten.Add(new LogGrunddaten { GrdFeld = "Sicheres Passwort Pflicht", GrdInhalt = sicheresPasswort }));
        }

        using var scope = host.Provider.CreateScope();
        var factory = scope.ServiceProvider.GetRequiredService<IPasswordServiceFactory>();
        var validator = scope.ServiceProvider.GetRequiredService<IPasswordValidator>();
        var salt = scope.ServiceProvider.GetRequiredService<IPasswordSaltService>().CreateSalt();
        Assert.Equal(erwartet, await factory.GetUsedServiceVersionAsync());

        var service = await factory.CreatePasswordServiceAsync();
        var gespeichert = service.ConvertPassword(Passwort, salt);
        // The validator compares two hashes. The same password with the same salt must match,
        // while a different password or a null stored value must not.
        Assert.True(validator.IsValidPassword(service.ConvertPassword(Passwort, salt), gespeichert));
        Assert.False(validator.IsValidPassword(service.ConvertPassword("Winter-2024!", salt), gespeichert));
        Assert.False(validator.IsValidPassword(service.ConvertPassword(Passwort, salt), null));
        // The different-salt check runs only for the Rfc2898DeriveBytes version.
        if (erwartet == PasswordServiceVersion.Rfc2898DeriveBytes)
        {
            // ein anderes Salt ergibt einen anderen Hash
            Assert.NotEqual(gespeichert, service.ConvertPassword(Passwort, scope.ServiceProvider.GetRequiredService<IPasswordSaltService>().CreateSalt()));
        }
    }

    [Theory]
    [InlineData(Passwort, "Lizenz verweigert", 0)]
    [InlineData("falsch", "Password not correct.", 1)]
    public async Task LoginEndsInInvalidGrant(string eingegeben, string grund, int fehlversuche)
    {
        using var host = new ConnectTestHost(servers);
        using (var scope = host.Provider.CreateScope())
        {
            var salt = scope.ServiceProvider.GetRequiredService<IPasswordSaltService>().CreateSalt();
            // The stored hash covers the login code "MAX" put in front of the password, so the
            // right password only passes if the validator combines them the same way.
            var hash = scope.ServiceProvider.GetRequiredService<IPasswordServiceRfc2898DeriveBytes>().ConvertPassword("MAX" + Passwort, salt);
            await host.SeedAsync(ctx =>
            {
                ctx.LogGrunddaten.Add(new LogGrunddaten { GrdFeld = "Sicheres Passwort Pflicht", GrdInhalt = "true" });
                ctx.LogBenutzer.Add(new LogBenutzer { Anmeldekuerzel = "MAX", Aktiv = true, Salt = salt, HashedPassword = hash });
            });
        }

        var context = new ResourceOwnerPasswordValidationContext
        {
            UserName = "MAX",
            Password = eingegeben,
            Request = new ValidatedTokenRequest { Client = new Client { ClientId = "solution-app" } }
        };
        // The validator writes its outcome into context.Result. The bool return only fits
        // RunAsync's signature.
        await host.RunAsync<IResourceOwnerPasswordValidator, bool>(async validator => { await validator.ValidateAsync(context); return true; });

        Assert.True(context.Result.IsError);
        Assert.Equal("invalid_grant", context.Result.Error);
        Assert.Contains(grund, context.Result.ErrorDescription);
        var benutzer = await host.RunAsync<Model.IAlvedorContext, LogBenutzer>(ctx => ctx.LogBenutzer.SingleAsync());
        // A null counter is read as 0.
        Assert.Equal(fehlversuche, benutzer.FehlerhafteLogOns ?? 0);
    }
}
