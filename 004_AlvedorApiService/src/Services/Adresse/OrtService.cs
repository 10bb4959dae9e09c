/*
 * Resolves a place (country, postal code, place name, place type) to its id in adrOrte and adds a
 * new row when neither the context's tracked rows nor the database holds it. Null country and
 * postal code are compared as empty strings on both sides. A new id is taken above both the
 * database's next id and every id already tracked in the context. The row is saved here only with
 * forceSave; otherwise the caller's SaveChanges writes it.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Adresse;

/// <summary>
/// Sucht einen Ort (Land, PLZ, Ort, Typ) in adrOrte und legt ihn an, wenn es ihn noch nicht gibt.
/// </summary>
internal class OrtService : IOrtService
{
    /// <summary>
    /// Returned when there is no place name to resolve; callers receive -1 instead of an id.
    /// </summary>
    private const int KeinOrtValue = -1;
    private readonly ILogger<OrtService> _logger;
    private readonly IAlvedorContext _ctx;

    public OrtService(ILogger<OrtService> logger, IAlvedorContext ctx)
    {
        _logger = logger;
        _ctx = ctx;
    }

    public async Task<int> TryAddOrtAsync(DtoOrt dtoOrt, OrtTyp typ, bool forceSave = false)
    {
        _logger.LogTrace("{Method} ({@ort}, {typ}, {forceSave})", nameof(TryAddOrtAsync), dtoOrt, typ, forceSave);

        if (dtoOrt is null || string.IsNullOrWhiteSpace(dtoOrt.Ort))
        {
            return KeinOrtValue;
        }

        var land = dtoOrt.Land?.Trim() ?? string.Empty;
        var plz = dtoOrt.Plz?.Trim() ?? string.Empty;
        var ort = dtoOrt.Ort.Trim();

        // Checks the tracked rows first, so a place that was added earlier in the same unit of
        // work and not yet saved is reused rather than added twice.
        var lokal = _ctx.AdrOrte.Local
            .FirstOrDefault(o => o.OrtTyp == typ && o.Ort == ort && (o.PLZ ?? "") == plz && (o.Land ?? "") == land);
        if (lokal is not null)
        {
            return lokal.OrtId;
        }

        // The same match as above, in SQL; a null PLZ or Land in the database equals an empty
        // input value.
        var vorhanden = await _ctx.AdrOrte
            .Where(o => o.OrtTyp == typ && o.Ort == ort && (o.PLZ ?? "") == plz && (o.Land ?? "") == land)
            .Select(o => (int?)o.OrtId)
            .FirstOrDefaultAsync();
        if (vorhanden.HasValue)
        {
            return vorhanden.Value;
        }

        // Noch nicht gespeicherte Orte dieses Kontexts zählen mit, damit zwei neue Orte nicht dieselbe Id bekommen.
        var ortId = Math.Max(await _ctx.GetNextOrtIdAsync(), _ctx.AdrOrte.Local.Select(o => o.OrtId).DefaultIfEmpty(0).Max()) + 1;
        // For example, with GetNextOrtIdAsync giving 41 and tracked ids up to 45, the new id is
        // 46. PLZN keeps only the digits, so "D-12345" is stored as "12345".
        _ctx.AdrOrte.Add(new AdrOrte
        {
            OrtId = ortId,
            Land = land,
            PLZ = plz,
            PLZN = new string(plz.Where(char.IsDigit).ToArray()),
            Ort = ort,
            OrtTyp = typ
        });

        if (forceSave)
        {
            await _ctx.SaveChangesAsync();
        }

        // Without forceSave, the returned id is not yet in the database until the caller saves.
        return ortId;
    }
}
