/*
 * Loads, saves and resets the archive sort settings of the logged-in user. The settings are stored
 * as JSON in that user's basic-data record under the key ARCHIVSETT for the current client. The
 * record id travels to the client with the settings and comes back on save. An id of 0 means "not
 * known yet", in which case saving looks up the id by key first.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services.Archiv;

/// <summary>
/// Benutzerbezogene Einstellungen des Archivs (Sortierung), als JSON in den Grunddaten des Benutzers.
/// </summary>
internal class ArchivEinstellungService : IArchivEinstellungService
{
    /// <summary>
    /// Key of the basic-data record; together with login name and client, it identifies the user's
    /// settings.
    /// </summary>
    private const string SettingsKey = "ARCHIVSETT";
    /// <summary>
    /// Id reported when no record exists yet, and the value that makes SaveEinstellungenAsync look
    /// up the id by key.
    /// </summary>
    private const long DefaultGrunddatenId = 0;

    private readonly ILogger<ArchivEinstellungService> _logger;
    private readonly IGrunddatenService _grunddatenService;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IAlvedorContext _ctx;

    public ArchivEinstellungService(ILogger<ArchivEinstellungService> logger, IGrunddatenService grunddatenService, IBenutzerContext benutzerContext, IAlvedorContext ctx)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
        _benutzerContext = benutzerContext;
        _ctx = ctx;
    }

    public async Task<DtoGrunddatenTransfer<DtoArchivEinstellungen>> LoadEinstellungenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadEinstellungenAsync));

        var grunddaten = await _grunddatenService.LoadBenutzerbezogenAsync(SettingsKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
        // A missing record or empty content yields default settings, and ArchivFilter is never
        // null in the result.
        var einstellungen = string.IsNullOrEmpty(grunddaten?.GrdInhalt) ? null : JsonConvert.DeserializeObject<DtoArchivEinstellungen>(grunddaten.GrdInhalt);
        einstellungen ??= new DtoArchivEinstellungen();
        einstellungen.ArchivFilter ??= new DtoArchivFilter();

        return new DtoGrunddatenTransfer<DtoArchivEinstellungen> { Id = grunddaten?.Id ?? DefaultGrunddatenId, Grunddaten = einstellungen };
    }

    public async Task<long> SaveEinstellungenAsync(long grunddatenId, DtoArchivEinstellungen einstellungen)
    {
        _logger.LogTrace("{Method} ({grunddatenId}, {@einstellungen})", nameof(SaveEinstellungenAsync), grunddatenId, einstellungen);

        // The lookup by key and the save run in one serializable transaction, so two concurrent
        // first saves of the same user find the same record instead of both writing without an id.
        using var tx = _ctx.OpenSerializableTransaction();
        if (grunddatenId == DefaultGrunddatenId)
        {
            // Used when the caller had no id, for example after loading defaults, so a save reuses
            // a record that already exists for the key.
            grunddatenId = await _grunddatenService.LoadIdByGrdSchluesselAsync(SettingsKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
        }

        grunddatenId = await _grunddatenService.SaveAsync(new DtoGrunddaten
        {
            Id = grunddatenId,
            Benutzer = _benutzerContext.Anmeldekuerzel,
            GrdInhalt = JsonConvert.SerializeObject(einstellungen),
            GrdNummer = SettingsKey,
            Mandant = _benutzerContext.Mandant,
            Typ = GrunddatenTyp.Data
        });
        // Commit only follows a successful save; if SaveAsync throws, the transaction is disposed
        // without Commit.
        tx.Commit();

        return grunddatenId;
    }

    /// <summary>
    /// Returns default settings under the existing record id; with speichern, it also writes the
    /// defaults over the stored settings and returns the id from that save.
    /// </summary>
    public async Task<DtoGrunddatenTransfer<DtoArchivEinstellungen>> ResetEinstellungen(bool speichern)
    {
        _logger.LogTrace("{Method} ({speichern})", nameof(ResetEinstellungen), speichern);

        var result = new DtoGrunddatenTransfer<DtoArchivEinstellungen>
        {
            Id = await _grunddatenService.LoadIdByGrdSchluesselAsync(SettingsKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant),
            Grunddaten = new DtoArchivEinstellungen()
        };

        if (speichern)
        {
            result.Id = await SaveEinstellungenAsync(result.Id, result.Grunddaten);
        }

        return result;
    }
}
