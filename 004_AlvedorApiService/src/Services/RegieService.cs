/*
 * Searches and access-checks Regie orders of one RegieBase subtype within the current user's
 * address restrictions. Both access paths start from CreateZugriffQueryAsync, which narrows the
 * RegieBase set to T and adds each restriction from IRechtService as its own Where, so all
 * restrictions must hold. CreateSearchQueryAsync then adds one Where per word of the search term.
 * EnsureRegieZugriffAsync checks the read right first and then looks for the number in the
 * restricted set. The main status lookup is separate and builds a new dictionary on each call.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services;

/// <summary>
/// Regieaufträge (Regie, Regie-Wartung): Suche und Zugriffsprüfung unter den Adressbeschränkungen des Benutzers.
/// </summary>
internal class RegieService : IRegieService
{
    private readonly ILogger<RegieService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IRechtService _rechtService;

    public RegieService(ILogger<RegieService> logger, IAlvedorContext ctx, IRechtService rechtService)
    {
        _logger = logger;
        _ctx = ctx;
        _rechtService = rechtService;
    }

    /// <summary>Regien zu allen Wörtern des Suchbegriffs; null ohne Suchbegriff oder ohne Recht auf Regien.</summary>
    public async Task<IQueryable<T>> CreateSearchQueryAsync<T>(string searchTerm) where T : RegieBase
    {
        _logger.LogTrace("{Method}<{T}> ({searchTerm})", nameof(CreateSearchQueryAsync), typeof(T), searchTerm);

        // A blank search term or a missing read right returns null rather than an empty query, so
        // callers must check for null.
        if (string.IsNullOrWhiteSpace(searchTerm) || !await _rechtService.IsZugriffErlaubtAsync(Recht.Regie_Aufruf, RechtLevel.Lesen))
        {
            return null;
        }

        // Each word adds its own Where, so every word must match, while the fields for one word
        // are OR-ed. For "Müller 12", a Regie is kept only if "Müller" occurs in some field and
        // "12" also occurs in some field. RemoveEmptyEntries drops the gaps left by repeated
        // spaces.
        return searchTerm.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Aggregate(await CreateZugriffQueryAsync<T>(), (current, term) => current
                .Where(r => r.ProjNr.Contains(term)
                            || r.ProjBezeichnung.Contains(term)
                            || r.ExterneAuftragsnr.Contains(term)
                            || r.Auftraggeber.Contains(term)
                            || r.ProjektAdresse.AdrNrGes.Contains(term)
                            || r.ProjektAdresse.Name.Contains(term)
                            || r.ProjektAdresse.Strasse.Contains(term)
                            || r.Kategorie.KategorieBez.Contains(term)));
    }

    public IDictionary<RegieHauptStatus, string> GetHauptstatusLookup() => new Dictionary<RegieHauptStatus, string>
    {
        { RegieHauptStatus.NochNichtVergeben, "Noch nicht vergeben" },
        { RegieHauptStatus.Erhalten, "Erhalten" },
        { RegieHauptStatus.NichtErhalten, "Nicht erhalten" },
        { RegieHauptStatus.OhneRechnung, "Ohne Rechnung" },
        { RegieHauptStatus.Abgeschlossen, "Abgeschlossen" }
    };

    /// <summary>Recht auf Regien und die Regie liegt in den Adressbeschränkungen des Benutzers; sonst eine Ausnahme.</summary>
    public async Task EnsureRegieZugriffAsync<T>(string regienummer) where T : RegieBase
    {
        _logger.LogTrace("{Method}<{T}> ({regienummer})", nameof(EnsureRegieZugriffAsync), typeof(T), regienummer);

        // The right is checked before any query is built.
        await _rechtService.EnsureZugriffAsync(Recht.Regie_Aufruf, RechtLevel.Lesen);
        // A Regie outside the restrictions and a nonexistent number raise the same exception, so
        // the message does not tell them apart.
        if (!await (await CreateZugriffQueryAsync<T>()).AnyAsync(r => r.ProjNr == regienummer))
        {
            throw new AlvedorUnauthorizedAccessException($"Kein Zugriff auf die Regie \"{regienummer}\" oder sie existiert nicht.");
        }
    }

    private async Task<IQueryable<T>> CreateZugriffQueryAsync<T>() where T : RegieBase
    {
        var adresszugriff = await _rechtService.ErzeugeBeschraenkterRegieAdresszugriffAsync<T>();
        IQueryable<T> query = _ctx.RegieBase.OfType<T>();
        // Null from the rights service means no address restriction, and the query narrowed only
        // to T is returned.
        return adresszugriff == null ? query : adresszugriff.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
    }
}
