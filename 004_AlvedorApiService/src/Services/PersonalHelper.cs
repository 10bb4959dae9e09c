/*
 * Maps staff records in the context's Personal set between login abbreviations (BenutzerId), staff
 * numbers (PersonalNr), names and mobile device IDs. Each single-value method returns the first
 * matching value, or the type's default when no row matches. Each batch method filters with
 * Contains on the caller's sequence and runs one query. The dictionary-returning batch methods
 * hold only the inputs that matched a row.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Entity = Alvedor.Api.Model.Entities;
using Alvedor.Api.Service.Extensions;

namespace Alvedor.Api.Service.Services
{
	internal class PersonalHelper : IPersonalHelper
	{
		private readonly ILogger<PersonalHelper> _logger;
		private readonly IAlvedorContext _ctx;

		public PersonalHelper(ILogger<PersonalHelper> logger, IAlvedorContext ctx)
		{
			_logger = logger;
			_ctx = ctx;
		}

		/// <inheritdoc />
		public Task<int> GetPersonalnummerAsync(string anmeldekuerzel)
		{
			_logger.LogTrace("{Method} ({anmeldekuerzel})", nameof(GetPersonalnummerAsync), anmeldekuerzel);

			// When no row has this abbreviation, FirstOrDefaultAsync yields 0.
			return _ctx.Personal
				.Where(p => p.BenutzerId == anmeldekuerzel)
				.Select(p => p.PersonalNr)
				.FirstOrDefaultAsync();
		}

		public Task<Dictionary<string, int>> GetPersonalnummerAsync(IEnumerable<string> anmeldekuerzels)
		{
			_logger.LogTrace("{Method} ({anmeldekuerzel})", nameof(GetPersonalnummerAsync), anmeldekuerzels);

			// Unmatched abbreviations are absent from the dictionary. If two rows share a
			// BenutzerId, ToDictionaryAsync throws on the duplicate key.
			return _ctx.Personal
				.Where(p => anmeldekuerzels.Contains(p.BenutzerId))
				.Select(p => new { p.BenutzerId, p.PersonalNr })
				.ToDictionaryAsync(p => p.BenutzerId, p => p.PersonalNr);
		}

		/// <inheritdoc />
		public async Task<IEnumerable<(int personalnummer, string personalname)>> GetPersonalnamenAsync(IList<int> personalnummern)
		{
			_logger.LogTrace("{Method} ({personalnummern})", nameof(GetPersonalnamenAsync), personalnummern);

			// Numbers without a row are omitted, so the result can hold fewer pairs than the input
			// list.
			return await _ctx.Personal
				.Where(p => personalnummern.Contains(p.PersonalNr))
				.Select(p => new ValueTuple<int, string>(p.PersonalNr, p.Name))
				.ToListAsync();
		}

		/// <inheritdoc />
		public Task<string> GetBenutzerkuerzelAsync(int personalnummer)
		{
			_logger.LogTrace("{Method} ({personalnummer})", nameof(GetBenutzerkuerzelAsync), personalnummer);

			// Yields null both when no row has this number and when the row's BenutzerId is null.
			return _ctx.Personal
				.Where(p => p.PersonalNr == personalnummer)
				.Select(p => p.BenutzerId)
				.FirstOrDefaultAsync();
		}

		public Task<Dictionary<int, string>> GetBenutzerkuerzelAsync(IEnumerable<int> personalnummern)
		{
			_logger.LogTrace("{Method} ({personalnummer})", nameof(GetBenutzerkuerzelAsync), personalnummern);

			// Rows with a null or empty BenutzerId are filtered out, so those numbers are missing
			// from the dictionary rather than mapped to an empty value.
			return _ctx.Personal
				.Where(p => personalnummern.Contains(p.PersonalNr))
				.Where(p => string.IsNullOrEmpty(p.BenutzerId) == false)
				.Select(p => new { p.PersonalNr, p.BenutzerId })
				.ToDictionaryAsync(p => p.PersonalNr, p => p.BenutzerId);
		}

		/// <inheritdoc />
		public async Task<bool> IsUserMobMonteurV1AnwenderAsync(int personalnummer)
		{
			_logger.LogTrace("{Method} ({personalnummer})", nameof(IsUserMobMonteurV1AnwenderAsync), personalnummer);

			var deviceId = await _ctx.Personal
				.Where(p => p.PersonalNr == personalnummer)
				.Select(p => p.MobDeviceId)
				.FirstOrDefaultAsync();
			// A missing row and a row with a null or empty MobDeviceId both give false.
			return string.IsNullOrEmpty(deviceId) == false;
		}

		public Task<Dictionary<int, bool>> AreUsersMobMonteurV1AnwenderAsync(IEnumerable<int> personalnummern)
		{
			_logger.LogTrace("{Method} ({personalnummern})", nameof(AreUsersMobMonteurV1AnwenderAsync), personalnummern);

			// Numbers with no row are left out of the dictionary instead of mapping to false. For
			// input {5, 9} where only 5 exists and has a device ID, the result is {5: true}.
			return _ctx.Personal
				.Where(p => personalnummern.Contains(p.PersonalNr))
				.Select(p => new { p.PersonalNr, IsAlterMobMonteurAnwender = string.IsNullOrEmpty(p.MobDeviceId) == false })
				.ToDictionaryAsync(p => p.PersonalNr, p => p.IsAlterMobMonteurAnwender);
		}
	}
}
