/*
 * Decides whether the logged-in user may read, write, delete or change appointments by loading
 * permission records through the rights service and comparing their levels. The three Allow
 * methods share one helper that loads two calendar-menu permissions, and each method requires both
 * permissions to reach the same level. IsTerminAendernAllowedAsync first checks the login
 * abbreviation from the user context and queries the rights service only when that check fails.
 */
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Termin;

internal class TerminRechtService : ITerminRechtService
{
    private readonly ILogger<TerminRechtService> _logger;
    private readonly IRechtService _rechtService;
    private readonly IBenutzerContext _benutzerContext;

    public TerminRechtService(ILogger<TerminRechtService> logger, IRechtService rechtService, IBenutzerContext benutzerContext)
    {
        _logger = logger;
        _rechtService = rechtService;
        _benutzerContext = benutzerContext;
    }

    public async Task<bool> AllowTerminLesenPersonalBenutzerAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(AllowTerminLesenPersonalBenutzerAsync));
        
        (DtoRecht rechtAufrufPersonal, DtoRecht rechtAufrufBenutzer) = await GetRechteForPersonalAndBenutzerAsync();
        // Both permissions must be at Lesen or above in RechtLevel order; if either one is below
        // Lesen, the result is false.
        return rechtAufrufPersonal.Level >= RechtLevel.Lesen && rechtAufrufBenutzer.Level >= RechtLevel.Lesen;
    }

    public async Task<bool> AllowTerminSchreibenPersonalBenutzerAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(AllowTerminSchreibenPersonalBenutzerAsync));
        
        (DtoRecht rechtAufrufPersonal, DtoRecht rechtAufrufBenutzer) = await GetRechteForPersonalAndBenutzerAsync();
        // Same pattern as the read check, with Schreiben as the threshold for both permissions.
        return rechtAufrufPersonal.Level >= RechtLevel.Schreiben && rechtAufrufBenutzer.Level >= RechtLevel.Schreiben;
    }

    public async Task<bool> AllowTerminLoeschenPersonalBenutzerAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(AllowTerminLoeschenPersonalBenutzerAsync));
        
        (DtoRecht rechtAufrufPersonal, DtoRecht rechtAufrufBenutzer) = await GetRechteForPersonalAndBenutzerAsync();
        // Same pattern again, with Loeschen as the threshold for both permissions.
        return rechtAufrufPersonal.Level >= RechtLevel.Loeschen && rechtAufrufBenutzer.Level >= RechtLevel.Loeschen;
    }

    public async Task<bool> IsTerminAendernAllowedAsync(string terminAnlageBenutzerKuerzel)
    {
        _logger.LogTrace("{Method} ({terminAnlageBenutzerKuerzel})", nameof(IsTerminAendernAllowedAsync), terminAnlageBenutzerKuerzel);
        
        // The literal ADMIN login, or the user who created the appointment, may change it without
        // a rights lookup. The string == comparison is ordinal and case-sensitive.
        if (_benutzerContext.Anmeldekuerzel == "ADMIN" || _benutzerContext.Anmeldekuerzel == terminAnlageBenutzerKuerzel )
        {
            return true;
        }
        
        // erzeusgrechte prüfen
        DtoRecht terminAendernAllerNutzer = await _rechtService.LoadRechtByIdAsync(Recht.TerminenTerminAendernAllerNutzer);
        // Any other user needs the all-users change right at Schreiben or above.
        return terminAendernAllerNutzer.Level >= RechtLevel.Schreiben;
    }

    /// <summary>
    /// Loads the personal and user calendar-menu rights one after another and returns them in that
    /// fixed order, which the callers deconstruct.
    /// </summary>
    private async Task<(DtoRecht rechtAufrufPersonal, DtoRecht rechtAufrufBenutzer)> GetRechteForPersonalAndBenutzerAsync()
    {
        DtoRecht rechtAufrufPersonal = await _rechtService.LoadRechtByIdAsync(Recht.AufrufPersonalterminkalenderHauptmenue);
        DtoRecht rechtAufrufBenutzer = await _rechtService.LoadRechtByIdAsync(Recht.AufrufBenutzerterminkalenderHauptmenue);
        return (rechtAufrufPersonal, rechtAufrufBenutzer);
    }
}
