/*
 * Determines how order numbers are assigned by reading one Bestellung row whose BestellNr begins
 * with three spaces and classifying it. A row with an empty VorgangsNr yields a start number taken
 * from BestellNr, and one with a VorgangsNr yields a mask taken from VorgangsNr. A missing row or
 * the "manuell" marker throws.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
namespace Alvedor.Api.Service.Services.Nummernkreis;

internal class BestellungVergabeService : IBestellungVergabeService
{
	private readonly ILogger<BestellungVergabeService> _logger;
	private readonly IAlvedorContext _ctx;

	public BestellungVergabeService(ILogger<BestellungVergabeService> logger, IAlvedorContext ctx)
	{
		_logger = logger;
		_ctx = ctx;
	}

	public async Task<(Nummernkreisart, string)> LoadVergabeartAsync()
	{
		_logger.LogTrace("{Method}()", nameof(LoadVergabeartAsync));
		// No ordering is applied, so if several rows match, any one of them may be returned.
		var anyRow = await (from r in _ctx.Bestellung
							where r.BestellNr.StartsWith("   ")
							select new
							{
								r.BestellNr,
								r.VorgangsNr
							}).FirstOrDefaultAsync();
		if (anyRow == null)
		{
			throw new AlvedorInvalidOperationException("Ungültige Nummernvergabeart \"automatisch\".");
		}
		if (string.Equals(anyRow.BestellNr, "   ") && string.Equals(anyRow.VorgangsNr, "manuell"))
		{
			throw new AlvedorInvalidOperationException("Ungültige Nummernvergabeart \"manuell\".");
		}
		// This is checked before the mask case, so an empty VorgangsNr always means BestellNr
		// itself is the start value.
		if (!string.IsNullOrEmpty(anyRow.BestellNr) && string.IsNullOrEmpty(anyRow.VorgangsNr))
		{
			return (Nummernkreisart.Startnummer, anyRow.BestellNr);
		}
		if (anyRow.BestellNr.StartsWith("   ") && !string.IsNullOrEmpty(anyRow.VorgangsNr))
		{
			return (Nummernkreisart.Maske, anyRow.VorgangsNr);
		}
		throw new AlvedorInvalidOperationException("Ungültige Nummernvergabeart.");
	}
}
