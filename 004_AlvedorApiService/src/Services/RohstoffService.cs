/*
 * Reads the purchase prices of all raw material quotations and joins them into one fixed-width
 * text of prices with decimal commas; the abbreviations only steer the rounding and are not part
 * of the text.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services;

internal class RohstoffService : IRohstoffService
{
    private readonly ILogger<RohstoffService> _logger;
    private readonly IAlvedorContext _ctx;

    public RohstoffService(ILogger<RohstoffService> logger, IAlvedorContext ctx)
    {
        _logger = logger;
        _ctx = ctx;
    }

    /// <inheritdoc cref="IRohstoffService.LoadDefaultDelNotizAsync"/>
    public async Task<string> LoadDefaultDelNotizAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadDefaultDelNotizAsync));

        // Null abbreviations become "" and null prices 0; two rows with the same key, including
        // two null abbreviations, make ToDictionaryAsync throw.
        var rohstoffNotierungen = await _ctx.RohstoffNotierungen
            .Select(r => new KeyValuePair<string, decimal>(r.RohstKuerzel ?? "", r.RohstEK ?? 0))
            .ToDictionaryAsync(x => x.Key, x => x.Value);

        // Compared after ToUpper, so case does not matter; these get two decimals rounded away
        // from zero, all others four, e.g. AU 1234.565 gives "1234,57" and a price of 8.1 gives
        // "8,1000 " after padding.
        var kaufMaennischZuRunden = new[] { "AU", "AG", "PL" };

        // Each value is padded to seven characters but never cut, so a longer number widens its
        // field; the dot replacement only matters when the current culture writes a dot.
        var kuerzelEKPreisVergleich = rohstoffNotierungen
            .Select(rohstoff => kaufMaennischZuRunden.Contains(rohstoff.Key.ToUpper())
                ? Math.Round(rohstoff.Value, 2, MidpointRounding.AwayFromZero).ToString("F")
                : rohstoff.Value.ToString("F4"))
            .Aggregate("", (current, stringValue) => current + stringValue.Replace(".", ",").PadRight(7));

        return kuerzelEKPreisVergleich;
    }
}
