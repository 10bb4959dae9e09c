/*
 * Reads and writes the Projektampel settings, stored as JSON under one Grunddaten key. Loading
 * tries the user's own record first, then the client's (Mandant) record, then built-in defaults.
 * Save and reset both write only the user's record. The default follow-up time is never taken from
 * the JSON: it is filled in fresh from the activity-management settings on each load or reset.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Projektampel;
using Alvedor.Api.Service.Enums.ProjektampelEinstellungen;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Projektampel.Contracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services.Projektampel;

/// <summary>
/// Einstellungen der Projektampel als JSON in den Grunddaten: die projektbezogenen Filter gelten für den Mandanten (Vorgabe des Administrators),
/// die benutzerbezogenen für den Benutzer; ohne eigene Einstellungen gelten die des Mandanten, ohne diese die Vorgaben.
/// </summary>
internal class ProjektampelEinstellungService : IProjektampelEinstellungService
{
    /// <summary>
    /// One key serves both the user-level and the client-level record; the user's short name and
    /// client tell them apart.
    /// </summary>
    private const string SettingsKey = "PROJAMPELSETT";
    /// <summary>
    /// An Id of 0 means the settings did not come from a user record. SaveEinstellungenAsync then
    /// looks up an existing record before writing.
    /// </summary>
    private const long DefaultGrunddatenId = 0;
    private const int DefaultWarnungBeiTagen = 7;
    private const int DefaultAktualisierungsIntervallInMin = 5;

    private readonly ILogger<ProjektampelEinstellungService> _logger;
    private readonly IGrunddatenService _grunddatenService;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IAktivitaetenverwaltungEinstellungService _aktivitaetenverwaltungEinstellungService;
    private readonly IAlvedorContext _ctx;

    public ProjektampelEinstellungService(ILogger<ProjektampelEinstellungService> logger, IGrunddatenService grunddatenService, IBenutzerContext benutzerContext,
        IAktivitaetenverwaltungEinstellungService aktivitaetenverwaltungEinstellungService, IAlvedorContext ctx)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
        _benutzerContext = benutzerContext;
        _aktivitaetenverwaltungEinstellungService = aktivitaetenverwaltungEinstellungService;
        _ctx = ctx;
    }

    public async Task<DtoGrunddatenTransfer<DtoEinstellungen>> LoadEinstellungenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadEinstellungenAsync));

        var benutzer = await _grunddatenService.LoadBenutzerbezogenAsync(SettingsKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
        // A missing record or empty content yields null from Deserialize, which makes the client
        // settings apply; those in turn fall back to Vorgaben().
        var einstellungen = Deserialize(benutzer) ?? await LoadMandantenEinstellungenAsync();
        // Any value stored in the JSON is overwritten here, so the follow-up time always reflects
        // the current activity-management setting.
        einstellungen.DefaultWiedervorlageUhrzeit = await _aktivitaetenverwaltungEinstellungService.GetDefaultWiedervorlageUhrzeitAsync();

        // The caller gets the user record's Id, or 0 when client settings or defaults were used,
        // and passes it back to SaveEinstellungenAsync.
        return new DtoGrunddatenTransfer<DtoEinstellungen> { Id = benutzer?.Id ?? DefaultGrunddatenId, Grunddaten = einstellungen };
    }

    public async Task<long> SaveEinstellungenAsync(long grunddatenId, DtoEinstellungen einstellungen)
    {
        _logger.LogTrace("{Method} ({grunddatenId}, {@einstellungen})", nameof(SaveEinstellungenAsync), grunddatenId, einstellungen);

        // The Id lookup and the write both run under this transaction; Commit is reached only when
        // SaveAsync returns without throwing.
        using var tx = _ctx.OpenSerializableTransaction();
        // With Id 0, the lookup by key finds a user record that already exists, so a save after
        // loading client or default settings updates that record and does not add a second one.
        if (grunddatenId == DefaultGrunddatenId)
        {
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
        tx.Commit();

        return grunddatenId;
    }

    /// <summary>
    /// Projektbezogene Filter: zurück auf die Vorgaben. Benutzerbezogene Filter: zurück auf die Einstellungen des Mandanten.
    /// Gespeichert wird für den Benutzer, wenn <paramref name="speichern"/> gesetzt ist.
    /// </summary>
    public async Task<DtoGrunddatenTransfer<DtoEinstellungen>> ResetEinstellungen(FiltereinstellungArt filtereinstellung, bool speichern)
    {
        _logger.LogTrace("{Method} ({filtereinstellung}, {speichern})", nameof(ResetEinstellungen), filtereinstellung, speichern);

        // Project-level reset always goes to the built-in defaults, ignoring client settings. Any
        // other kind goes through the same client-then-defaults chain as loading.
        var einstellungen = filtereinstellung == FiltereinstellungArt.ProjektbezogeneFilter ? Vorgaben() : await LoadMandantenEinstellungenAsync();
        einstellungen.DefaultWiedervorlageUhrzeit = await _aktivitaetenverwaltungEinstellungService.GetDefaultWiedervorlageUhrzeitAsync();

        var result = new DtoGrunddatenTransfer<DtoEinstellungen>
        {
            Id = await _grunddatenService.LoadIdByGrdSchluesselAsync(SettingsKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant),
            Grunddaten = einstellungen
        };

        if (speichern)
        {
            result.Id = await SaveEinstellungenAsync(result.Id, einstellungen);
        }

        return result;
    }

    private async Task<DtoEinstellungen> LoadMandantenEinstellungenAsync()
        => Deserialize(await _grunddatenService.LoadMandantenBezogenAsync(SettingsKey, _benutzerContext.Mandant)) ?? Vorgaben();

    private static DtoEinstellungen Deserialize(DtoGrunddaten grunddaten)
        => string.IsNullOrEmpty(grunddaten?.GrdInhalt) ? null : JsonConvert.DeserializeObject<DtoEinstellungen>(grunddaten.GrdInhalt);

    /// <summary>
    /// These are the defaults: warning 7 days ahead and a 5-minute refresh interval; all other
    /// fields keep their DTO defaults.
    /// </summary>
    private static DtoEinstellungen Vorgaben() => new()
    {
        WarnungBeiTagen = DefaultWarnungBeiTagen,
        AktualisierungsIntervallInMin = DefaultAktualisierungsIntervallInMin
    };
}
