/*
 * Handles account operations for users stored in the LogBenutzer table and their subject records
 * in the persisted-grant store. Login runs through the authentication service, then finds or
 * creates one subject per user name and stores the user's claims on it as JSON;
 * RemovePersistedClaimsAsync clears them again. The password-reset path issues a one-day token by
 * mail and checks it. On reset it writes a new salted hash built from the upper-cased login short
 * name plus the password, and clears the failure count and lock. Password strength is rated by the
 * security-level service, which also says whether a strong password is required.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Enums.Security;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Identity.Storage.Database.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services
{
	internal class AccountService : IAccountService
	{
		private readonly ILogger<AccountService> _logger;
		private readonly IPersistedGrantDbContext _persistedGrantDbContext;
		private readonly IAuthenticationService _authenticationService;
		private readonly IPersonalHelper _personalHelper;
		private readonly IMailService _mailService;
		private readonly IAlvedorContext _ctx;
		private readonly IPasswordSecurityLevelService _passwordSecurityLevelService;
		private readonly IPasswordServiceRfc2898DeriveBytes _passwordServiceRfc2898DeriveBytes;
		private readonly IPasswordSaltService _passwordSaltService;

		public AccountService(ILogger<AccountService> logger, IPersistedGrantDbContext persistedGrantDbContext
			, IAuthenticationService authenticationService, IPersonalHelper personalHelper, IMailService mailService
			, IAlvedorContext ctx, IPasswordSecurityLevelService passwordSecurityLevelService
			, IPasswordServiceRfc2898DeriveBytes passwordServiceRfc2898DeriveBytes, IPasswordSaltService passwordSaltService)
		{
			_logger = logger;
			_persistedGrantDbContext = persistedGrantDbContext;
			_authenticationService = authenticationService;
			_personalHelper = personalHelper;
			_mailService = mailService;
			_ctx = ctx;
			_passwordSecurityLevelService = passwordSecurityLevelService;
			_passwordServiceRfc2898DeriveBytes = passwordServiceRfc2898DeriveBytes;
			_passwordSaltService = passwordSaltService;
		}

		public async Task RemovePersistedClaimsAsync(string subjectIdString)
		{
			// A subject id that is not a GUID, or one with no stored subject, is ignored without
			// error.
			if (!Guid.TryParse(subjectIdString, out var subjectId))
			{
				return;
			}

			var subjectCache = await _persistedGrantDbContext.Subjects.FindAsync(subjectId);
			if (subjectCache == null)
			{
				return;
			}
			// Only the claims are cleared and the subject row stays; on the user's next login
			// LoadOrCreateSubjectIdAsync deletes this claim-less row (if no other subject has
			// claims) and creates a fresh one.
			subjectCache.SerializedClaims = null;
			await _persistedGrantDbContext.SaveChangesAsync();
		}

		public async Task<bool> SendLostPasswordMailAsync(string username)
		{
			_logger.LogTrace("{Method} ({username})", nameof(SendLostPasswordMailAsync), username);
			// The input is matched against both the login short name and the reset mail address,
			// so either one can be entered.
			var logBenutzers = await _ctx.LogBenutzer
				.Where(b => b.Anmeldekuerzel == username || b.ResetEmailAdresse == username)
				.ToListAsync();
			if (!logBenutzers.Any())
			{
				_logger.LogWarning("Benutzerkürzel {username} für {Method} wurde nicht gefunden.", username, nameof(SendLostPasswordMailAsync));
				// No match, several matches and a missing address all return true without sending
				// mail; false comes only from a failed send, so callers get the same result
				// whether or not the account exists.
				return true;
			}
			if (logBenutzers.Count != 1)
			{
				_logger.LogWarning("Benutzerkürzel {username} für {Method} wurde mehrfach gefunden.", username, nameof(SendLostPasswordMailAsync));
				return true;
			}
			var empfaenger = logBenutzers.First();
			if (string.IsNullOrEmpty(empfaenger.ResetEmailAdresse))
			{
				_logger.LogWarning("Email-Adresse des Benutzers {anmeldekuerzel} für {Method} wurde nicht gefunden.", empfaenger.Anmeldekuerzel, nameof(SendLostPasswordMailAsync));
				return true;
			}
			// The new token is saved inside the transaction, and Commit runs only after the mail
			// service reports success; on failure the method returns before Commit.
			using var transaction = _ctx.OpenSerializableTransaction();
			empfaenger.ResetToken = Guid.NewGuid().ToString();
			// Expiry uses local time, matching the DateTime.Now check in
			// ValidateResetPasswordTokenAsync; a token issued at 10:00 is accepted until 10:00 the
			// next day.
			empfaenger.ResetTokenValidThru = DateTime.Now.AddDays(1);
			await _ctx.SaveChangesAsync();
			if (!await _mailService.SendSystemResetPasswordMailAsync(empfaenger.Anmeldekuerzel, empfaenger.ResetEmailAdresse, empfaenger.ResetToken))
			{
				return false;
			}
			transaction.Commit();
			return true;
		}

		public async Task<bool> ValidateResetPasswordTokenAsync(string token)
		{
			_logger.LogTrace("{Method} ({token})", nameof(ValidateResetPasswordTokenAsync), TextConstants.SensitiveContentBlocked);

			var validTillDatesLogBezer = await _ctx.LogBenutzer
				.Where(b => b.ResetToken == token)
				.Select(b => b.ResetTokenValidThru)
				.ToListAsync();
			// The token must identify exactly one user; zero hits and duplicate hits are both
			// rejected.
			if (validTillDatesLogBezer.Count == 0)
			{
				_logger.LogWarning("Token wurde nicht gefunden.");
				return false;
			}
			if (validTillDatesLogBezer.Count != 1)
			{
				_logger.LogWarning("Token wurde mehrfach gefunden.");
				return false;
			}
			var validTillDate = validTillDatesLogBezer.First();
			// A missing expiry becomes DateTime.MinValue and so always fails the check.
			return validTillDate.GetValueOrDefault(DateTime.MinValue) >= DateTime.Now;
		}

		public async Task<IEnumerable<string>> CheckPasswordRulesAsync(string password)
		{
			_logger.LogTrace("{Method} ({password})", nameof(CheckPasswordRulesAsync), TextConstants.SensitiveContentBlocked);
			var passwordLevel = _passwordSecurityLevelService.CheckSecurityLevel(password);
			// Maps the rating to the warning texts for the user, where an empty list means the
			// password is accepted; Ok passes only when no strong password is required, and Strong
			// or any other value yields no warnings.
			return passwordLevel switch
			{
				PasswordSecurityLevel.TooShort => new[] { _passwordSecurityLevelService.TooShortWarning },
				PasswordSecurityLevel.Weak => _passwordSecurityLevelService.TooWeakWarnings,
				PasswordSecurityLevel.Ok => await _passwordSecurityLevelService.GetStrongPasswordIsRequiredAsync()
					? _passwordSecurityLevelService.TooWeakWarnings
					: (IEnumerable<string>)new List<string>(),
				_ => new List<string>(),
			};
		}

		public async Task ResetPasswordAsync(string password, string token)
		{
			_logger.LogTrace("{Method} ({password}, {token})", nameof(ResetPasswordAsync), TextConstants.SensitiveContentBlocked, TextConstants.SensitiveContentBlocked);
			// Reuses the token check, so the token is known to match exactly one unexpired user
			// before FirstAsync below.
			if (!await ValidateResetPasswordTokenAsync(token))
			{
				throw new AlvedorInvalidOperationException($"Der Token ({token}) ist abgelaufen.");
			}
			var passwordLevel = _passwordSecurityLevelService.CheckSecurityLevel(password);
			// These comparisons rely on the enum's numeric order: anything below Ok always fails,
			// and Ok also fails when a strong password is required.
			if (passwordLevel < PasswordSecurityLevel.Ok
				|| (await _passwordSecurityLevelService.GetStrongPasswordIsRequiredAsync() && passwordLevel < PasswordSecurityLevel.Strong))
			{
				throw new AlvedorInvalidOperationException($"Das Passwort erfüllt nicht die Voraussetzungen.");
			}

			var logBenutzer = await _ctx.LogBenutzer.Where(b => b.ResetToken == token).FirstAsync();

			// The upper-cased short name is prefixed before hashing; AuthenticationService builds
			// the same string on login, so both must stay in step or the new password will not
			// verify.
			password = logBenutzer.Anmeldekuerzel.ToUpper() + password;
			var salt = _passwordSaltService.CreateSalt();
			var newPassword = _passwordServiceRfc2898DeriveBytes.ConvertPassword(password, salt);
			// A successful reset also clears the failed-attempt count and the lock, and removes
			// the token so it cannot be used again.
			logBenutzer.FehlerhafteLogOns = 0;
			logBenutzer.SperrenEnde = null;
			logBenutzer.ResetToken = null;
			logBenutzer.ResetTokenValidThru = null;
			logBenutzer.HashedPassword = newPassword;
			logBenutzer.Salt = salt;
			await _ctx.SaveChangesAsync();
		}

		public async Task<IIdentityUser> ValidateCredentialsAsync(string clientId, string userName, string password, bool passwordAlreadyHashed = false)
		{
			_logger.LogTrace("{Method} ({clientId}, {userName}, {password}, {passwordAlreadyHashed})", nameof(ValidateCredentialsAsync), clientId, userName, TextConstants.SensitiveContentBlocked, passwordAlreadyHashed);

			try
			{
				// Authentication reports every refusal, including wrong password and lockout, as
				// AlvedorInvalidOperationException; those and the licence refusal here are logged
				// at information level and rethrown, while other exceptions pass unlogged.
				var dtoLoginInformation = await _authenticationService.AuthenticateUserAsync(clientId, userName, password, passwordAlreadyHashed);
				if (!dtoLoginInformation.IsLicensed)
				{
					throw new AlvedorInvalidOperationException("Benutzer ist nicht lizenziert.");
				}
			}
			catch (AlvedorInvalidOperationException e)
			{
				_logger.LogInformation(e.Message);
				throw;
			}

			// The subject must exist before claims are saved, since SaveClaimsAsync loads it with
			// FirstAsync.
			var subjectId = await LoadOrCreateSubjectIdAsync(userName);
			var user = new IdentityUser()
			{
				SubjectId = subjectId,
				Benutzername = userName,
				PersonalNr = await _personalHelper.GetPersonalnummerAsync(userName)
			};

			await SaveClaimsAsync(user.SubjectId, user.GetClaims());

			return user;
		}

		private async Task SaveClaimsAsync(Guid subjectId, IEnumerable<Claim> claims)
		{
			// FirstAsync throws if no subject with this id exists.
			var subject = await _persistedGrantDbContext.Subjects.Where(s => s.Id == subjectId).FirstAsync();
			subject!.SerializedClaims = JsonConvert.SerializeObject(claims);
			await _persistedGrantDbContext.SaveChangesAsync();
		}

		private async Task<Guid> LoadOrCreateSubjectIdAsync(string userName)
		{
			_logger.LogTrace("{Method} ({userName})", nameof(LoadOrCreateSubjectIdAsync), userName);
			try
			{
				var subjects = await _persistedGrantDbContext.Subjects
					.Where(s => s.Benutzername == userName)
					.ToListAsync();

				// Keeps the first subject that has stored claims and deletes every other subject
				// with this user name, so duplicates and claim-less rows are removed on each
				// login.
				var firstSubject = subjects.FirstOrDefault(s => !string.IsNullOrEmpty(s.SerializedClaims));
				foreach (var subject in subjects.Where(t => t != firstSubject))
				{
					_persistedGrantDbContext.Remove(subject);
				}
				await _persistedGrantDbContext.SaveChangesAsync();

				if (firstSubject != null)
				{
					return firstSubject.Id;
				}

				// When no subject had claims, all matching rows were deleted above and a new
				// subject is created, with its name stored upper-invariant.
				firstSubject = new()
				{
					Benutzername = userName.ToUpperInvariant()
				};
				_persistedGrantDbContext.Add(firstSubject);
				await _persistedGrantDbContext.SaveChangesAsync();
				return firstSubject.Id;
			}
			catch (Exception e)
			{
				// Any failure is logged with its message and rethrown unchanged.
				_logger.LogError("{Method} ({userName}): {message}", nameof(LoadOrCreateSubjectIdAsync), userName, e.Message);
				throw;
			}
		}
	}
}
