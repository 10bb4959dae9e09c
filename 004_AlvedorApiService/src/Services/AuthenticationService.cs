/*
 * Checks a login against the LogBenutzer table and reports whether the user is licensed for the
 * client. The user must exist, be active and supply a password, and the stored value and hashing
 * scheme both depend on the password-service version. Every refusal is an
 * AlvedorInvalidOperationException, and each wrong password increments a counter that locks the
 * account for a fixed period.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Enums.Security;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services
{
	internal class AuthenticationService : IAuthenticationService
	{
		/// <summary>
		/// A lock starts when the counter exceeds this value, that is on the sixth consecutive
		/// failure.
		/// </summary>
		private const int MaxFailedLogonAttempts = 5;
		private static readonly TimeSpan FailedAttemptLockoutPeriod = TimeSpan.FromMinutes(15);

		private readonly ILogger<AuthenticationService> _logger;
		private readonly IAlvedorContext _ctx;
		private readonly ILicenseService _licenseService;
		private readonly IPasswordServiceFactory _passwordServiceFactory;
		private readonly IPasswordValidator _passwordValidator;

		public AuthenticationService(ILogger<AuthenticationService> logger, IAlvedorContext ctx, ILicenseService licenseService,
			IPasswordServiceFactory passwordServiceFactory, IPasswordValidator passwordValidator)
		{
			_logger = logger;
			_ctx = ctx;
			_licenseService = licenseService;
			_passwordServiceFactory = passwordServiceFactory;
			_passwordValidator = passwordValidator;
		}

		public async Task<DtoLoginInformation> AuthenticateUserAsync(string clientId, string user, string password, bool passwordAlreadyHashed = false)
		{
			_logger.LogTrace("{Method} ({clientId}, {user}, {password}, {passwordAlreadyHashed})", nameof(AuthenticateUserAsync), clientId, user, TextConstants.SensitiveContentBlocked, passwordAlreadyHashed);

			if (string.IsNullOrEmpty(password))
			{
				_logger.LogInformation("Anmeldung für Benutzer \"{user}\" nur mit gültigem Passwort möglich.", user);
				throw new AlvedorInvalidOperationException($"Password is not set.");
			}



			var benutzer = await _ctx.LogBenutzer.FirstOrDefaultAsync(b => b.Anmeldekuerzel == user);
			if (benutzer is null)
			{
				_logger.LogInformation("Kein Benutzer für \"{user}\" vorhanden.", user);
				throw new AlvedorInvalidOperationException("User is not available.");
			}
			// A null Aktiv counts as inactive.
			if (!benutzer.Aktiv.HasValue || !benutzer.Aktiv.Value)
			{
				_logger.LogInformation("Benutzer \"{user}\" wurde deaktiviert.", user);
				throw new AlvedorInvalidOperationException("User is inactive.");
			}


			var passwordVersion = await _passwordServiceFactory.GetUsedServiceVersionAsync();

			var passwordService = await _passwordServiceFactory.CreatePasswordServiceAsync();
			string userCredentials;
			string passwordSent;

			// Sha1Managed compares an unsalted hash with the Passwort column. Other versions
			// compare with HashedPassword, using the stored salt and the upper-cased short name as
			// prefix, the same form AccountService.ResetPasswordAsync writes. With
			// passwordAlreadyHashed the supplied value is compared as the hash itself.
			if (passwordVersion == PasswordServiceVersion.Sha1Managed)
			{
				userCredentials = benutzer.Passwort;
				passwordSent = passwordService.ConvertPassword(password, "");
			}
			else
			{
				userCredentials = benutzer.HashedPassword;
				passwordSent = (passwordAlreadyHashed) ? password : passwordService.ConvertPassword(benutzer.Anmeldekuerzel.ToUpper() + password, benutzer.Salt);
			}

			// The lock is checked only after the password matches, so a correct password during
			// the lock period is refused, while a wrong one goes on to the counter below.
			if (_passwordValidator.IsValidPassword(passwordSent, userCredentials))
			{
				//User sperren, falls der letzte fehlerhafte LogOn für die Sperrfrist aktuell ist:
				if (benutzer.SperrenEnde > DateTime.UtcNow)
				{
					_logger.LogInformation("Benutzer \"{user}\" ist gesperrt.", user);
					throw new AlvedorInvalidOperationException("User is locked.");
				}

				// A successful login saves the timestamp and clears the counter and lock before
				// the version and licence are checked.
				benutzer.LetzterLogOn = DateTime.UtcNow;
				benutzer.FehlerhafteLogOns = 0;
				benutzer.SperrenEnde = null;
				await _ctx.SaveChangesAsync();

				// Under Sha1Managed even a matching password ends in this exception, after the
				// reset above has been saved.
				if (passwordVersion == PasswordServiceVersion.Sha1Managed)
				{
					throw new AlvedorInvalidOperationException($"PasswordVersion is set to {passwordVersion}");
				}

				return new DtoLoginInformation()
				{
					IsLicensed = await _licenseService.LicenseValidAsync(clientId, user)
				};
			}

			_logger.LogInformation("Falsches Passwort für \"{user}\".", user);
			try
			{
				// Example: a count of 5 becomes 6, which exceeds MaxFailedLogonAttempts and sets a
				// lock ending 15 minutes from now in UTC.
				benutzer.FehlerhafteLogOns = (benutzer.FehlerhafteLogOns ?? 0) + 1;
				if (benutzer.FehlerhafteLogOns > MaxFailedLogonAttempts)
				{
					//Benutzer sperren:
					benutzer.SperrenEnde = DateTime.UtcNow + FailedAttemptLockoutPeriod;
					_logger.LogInformation("Zu viele fehlerhafte Versuche, \"{user}\" wird gesperrt bis {sperrenende}.", user, benutzer.SperrenEnde);
					throw new AlvedorInvalidOperationException("Too many attempts.");
				}
			}
			finally
			{
				// Runs whether or not the lock exception was thrown, so the new count and lock end
				// are saved in both cases; when no lock is set, the wrong-password exception
				// follows.
				await _ctx.SaveChangesAsync();
			}
			throw new AlvedorInvalidOperationException("Password not correct.");
		}
	}
}
