/*
 * Finds the highest existing key that matches an SQL LIKE pattern in the table belonging to a
 * given Vorgangsart. The public method maps each supported Vorgangsart to its DbSet and key
 * column, then hands both to a generic local function. That function filters with
 * EF.Functions.Like, orders descending and returns the first key, or null when nothing matches.
 * Unknown values end in an argument exception.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
namespace Alvedor.Api.Service.Services.Nummernkreis;

internal class NummernkreisPatternService : INummernkreisPatternService
{
	private readonly ILogger<NummernkreisPatternService> _logger;
	private readonly IAlvedorContext _ctx;

	public NummernkreisPatternService(ILogger<NummernkreisPatternService> logger, IAlvedorContext ctx)
	{
		_logger = logger;
		_ctx = ctx;
	}

	public async Task<string?> GetMaxKeyByPatternFromDatabaseAsync(VorgangsArt vorgangsart, string pattern)
	{
		_logger.LogTrace("{Method} ({vorgangsart}, {pattern})", nameof(GetMaxKeyByPatternFromDatabaseAsync), vorgangsart, pattern);
		switch (vorgangsart)
		{
			case VorgangsArt.Wartungsanlage:
				return await GetMaxKeyFromDatabaseAsync(_ctx.WartungAnlagen, a => EF.Functions.Like(a.AnlagenNr, pattern), a => a.AnlagenNr);

			case VorgangsArt.Wartungsgruppenanlage:
				return await GetMaxKeyFromDatabaseAsync(_ctx.WartungGruppenanlagen, a => EF.Functions.Like(a.AnlagenNr, pattern), a => a.AnlagenNr);

			case VorgangsArt.Wartungsrahmenanlage:
				return await GetMaxKeyFromDatabaseAsync(_ctx.WartungRahmenanlagen, a => EF.Functions.Like(a.AnlagenNr, pattern), a => a.AnlagenNr);

			case VorgangsArt.Wartungsauftrag:
				return await GetMaxKeyFromDatabaseAsync(_ctx.WartAuftraege, a => EF.Functions.Like(a.AuftragsNr, pattern), a => a.AuftragsNr);

			case VorgangsArt.WartungsauftragWwNeu:
				{
					// ProjNr values may carry leading spaces, and they are trimmed only after the
					// maximum is found, so the ordering still sees the padded values.
					return (await GetMaxKeyFromDatabaseAsync(_ctx.RegieBase, a => EF.Functions.Like(a.ProjNr, pattern), a => a.ProjNr))?.TrimStart(' ');
				}
			case VorgangsArt.Wartungsvertrag:
				return await GetMaxKeyFromDatabaseAsync(_ctx.WartVertraege, a => EF.Functions.Like(a.Nummer, pattern), a => a.Nummer);

			case VorgangsArt.WartungsvertragWwNeu:
				return await GetMaxKeyFromDatabaseAsync(_ctx.WartungVertraege, a => EF.Functions.Like(a.VertragsNr, pattern), a => a.VertragsNr);

			case VorgangsArt.Montageauftrag:
				return await GetMaxKeyFromDatabaseAsync(_ctx.MontJourn, a => EF.Functions.Like(a.Montageauftragsnummer, pattern), a => a.Montageauftragsnummer);

			case VorgangsArt.Bestellung:
				return await GetMaxKeyFromDatabaseAsync(_ctx.Bestellung, a => EF.Functions.Like(a.BestellNr, pattern), a => a.BestellNr);

			default:
				throw new AlvedorArgumentException($"Vorgangsart ist nicht definiert: {vorgangsart}\n\rPrüfen Sie die Filtereinstellungen.", nameof(vorgangsart));

		}

		// Ordering uses string comparison in the database, so the result is the numeric maximum
		// only when the digits share a common width; for example, "AB0100" sorts after "AB0099",
		// but "AB100" sorts before "AB99".
		async Task<string?> GetMaxKeyFromDatabaseAsync<T>(DbSet<T> dbSet, Expression<Func<T, bool>> condition, Expression<Func<T, string>> orderByClause)
			where T : class
		{
			// The selector expression is reused for ordering and projection, so only the key
			// column is fetched, and FirstOrDefaultAsync returns null for an empty result.
			return await dbSet.Where(condition)
				.OrderByDescending(orderByClause)
				.Select(orderByClause)
				.FirstOrDefaultAsync();
		}
	}
}
