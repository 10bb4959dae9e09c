/*
 * Reads the first Regie row whose ProjNr starts with three spaces and derives from its columns how
 * Wartungsauftrag numbers are assigned: by a start number or by a mask. Any other setup throws.
 * The injected context is only read, and the method takes no input.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Shared.Exceptions;

namespace Alvedor.Api.Service.Services.Nummernkreis;

internal class WartungsauftragVergabeService : IWartungsauftragVergabeService
{
    private readonly ILogger<WartungsauftragVergabeService> _logger;
    private readonly IAlvedorContext _ctx;

    public WartungsauftragVergabeService(ILogger<WartungsauftragVergabeService> logger, IAlvedorContext ctx)
    {
        _logger = logger;
        _ctx = ctx;
    }

    /// <summary>
    /// Prüft die hinterlegte Regie-Nummernkreiskonfiguration für Wartungsaufträge.
    /// Ermittelt die Parameter für die Nummernkreisvergabe.
    /// </summary>
    /// <exception cref="AlvedorInvalidOperationException"></exception>
    public async Task<(Nummernkreisart, string)> LoadVergabeartAsync()
    {
        _logger.LogTrace("{Method}()", nameof(LoadVergabeartAsync));

        // Only three columns are projected; with no ordering, the database decides which matching
        // row is returned if there are several.
        var regie = await _ctx.Regie
            .Where(r => r.ProjNr.StartsWith("   "))
            .Select(r => new
            {
                r.ProjNr,
                r.ProjBezeichnung,
                r.ZuProjNr
            })
            .FirstOrDefaultAsync();

        // A missing configuration row is reported as an invalid "automatisch" mode.
        if (regie == null)
        {
            throw new AlvedorInvalidOperationException(
                $"Ungültige Nummernvergabeart \"automatisch\".");
        }

        // A ProjNr of exactly three spaces together with ZuProjNr "manuell" marks manual
        // assignment, which is rejected.
        if (string.Equals(regie.ProjNr, "   ") && string.Equals(regie.ZuProjNr, "manuell"))
        {
            throw new AlvedorInvalidOperationException(
                $"Ungültige Nummernvergabeart \"manuell\".");
        }

        // Example: ProjNr "   1000" with an empty description and an empty ZuProjNr yields
        // Startnummer "1000" once the leading spaces are trimmed.
        if (!string.IsNullOrEmpty(regie.ProjNr) &&
            string.IsNullOrEmpty(regie.ProjBezeichnung) &&
            string.IsNullOrEmpty(regie.ZuProjNr))
        {
            return (Nummernkreisart.Startnummer, regie.ProjNr.TrimStart(' '));
        }

        // This step is reached only when ProjBezeichnung or ZuProjNr is set; a non-empty
        // ProjBezeichnung is returned unchanged as the mask.
        if (regie.ProjNr.StartsWith("   ") && !string.IsNullOrEmpty(regie.ProjBezeichnung))
        {
            return (Nummernkreisart.Maske, regie.ProjBezeichnung);
        }

        throw new AlvedorInvalidOperationException(
            $"Ungültige Nummernvergabeart.");
    }
}
