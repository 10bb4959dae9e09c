/*
 * Works with the rows of WflowPrioritaeten: it builds the display text "priority - description"
 * and checks that a chosen priority id exists. A missing id and a DtoValue that is absent both
 * pass the check, and only an id that does not exist throws.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaet;

/// <summary>
/// Prioritäten der Aktivitäten (wflowPrioritaeten): Bezeichnung für Info-Einträge und Prüfung, dass eine gewählte Priorität existiert.
/// </summary>
internal class AktivitaetenPrioService : IAktivitaetenPrioService
{
    private readonly IAlvedorContext _ctx;
    private readonly ILogger<AktivitaetenPrioService> _logger;

    public AktivitaetenPrioService(IAlvedorContext ctx, ILogger<AktivitaetenPrioService> logger)
    {
        _ctx = ctx;
        _logger = logger;
    }

    /// <summary>
    /// Returns an empty string both for a null id and for an id with no row, so callers cannot tell
    /// the two cases apart.
    /// </summary>
    public async Task<string> GetBezeichnungByPrioId(int? prioId)
    {
        _logger.LogTrace("{Method} ({prioId})", nameof(GetBezeichnungByPrioId), prioId);

        if (!prioId.HasValue)
        {
            return string.Empty;
        }

        var prio = await _ctx.WflowPrioritaeten
            .Where(p => p.PrioritaetenId == prioId.Value)
            .Select(p => new { p.Prioritaet, p.Bezeichnung })
            .FirstOrDefaultAsync();

        // For example, priority 2 with the description "Hoch" gives "2 - Hoch"; priority null with
        // "Hoch" gives "Hoch", and neither part gives "".
        return prio is null ? string.Empty : BuildPrioBezeichnung(prio.Prioritaet, prio.Bezeichnung);
    }

    /// <summary>"Priorität - Bezeichnung"; fehlt ein Teil, steht nur der andere da.</summary>
    public string BuildPrioBezeichnung(int? prioritaet, string bezeichnung)
        => string.Join(" - ", new[] { prioritaet?.ToString(), bezeichnung }.Where(t => !string.IsNullOrWhiteSpace(t)));

    /// <summary>
    /// A null DtoValue means the field is not being changed, so nothing is checked; a DtoValue
    /// whose Value is null is passed on and accepted as "no priority".
    /// </summary>
    public Task EnsurePrioritaetAsync(DtoValue<int?> prioritaetId)
    {
        _logger.LogTrace("{Method} ({prioritaetId})", nameof(EnsurePrioritaetAsync), prioritaetId);

        // Ohne DtoValue wird die Priorität nicht geändert.
        return prioritaetId is null ? Task.CompletedTask : EnsurePrioritaetAsync(prioritaetId.Value);
    }

    /// <summary>
    /// Throws AlvedorDataException when an id is given but no WflowPrioritaeten row has it.
    /// </summary>
    public async Task EnsurePrioritaetAsync(int? prioritaetId)
    {
        _logger.LogTrace("{Method} ({prioritaetId})", nameof(EnsurePrioritaetAsync), prioritaetId);

        // Keine Priorität ist erlaubt.
        if (!prioritaetId.HasValue)
        {
            return;
        }

        if (!await _ctx.WflowPrioritaeten.AnyAsync(p => p.PrioritaetenId == prioritaetId.Value))
        {
            throw new AlvedorDataException($"Die Priorität {prioritaetId} konnte nicht gefunden werden.");
        }
    }
}
