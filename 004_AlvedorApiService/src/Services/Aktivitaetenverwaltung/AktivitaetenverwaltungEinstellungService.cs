/*
 * Loads and saves each user's activity-management settings as JSON in a Grunddaten record keyed by
 * the settings key, the user's short name and the Mandant. Loading also fills in the default
 * follow-up time, which is read from a general Grunddaten entry and not from the stored JSON. The
 * record id returned by loading can be passed back to saving, and an id of 0 makes saving look the
 * record up first.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung;


public class AktivitaetenverwaltungEinstellungService : IAktivitaetenverwaltungEinstellungService
{
    private readonly IGrunddatenService _grunddatenService;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IAlvedorContext _ctx;

    private const string SettingsKey = "AKTVERWSETT";
    private const string SettingsKeyDefaultTime = "WFLOWDefTime";
    /// <summary>
    /// An id of 0 means no settings record exists or the caller does not know it.
    /// </summary>
    private const int DefaultGrunddatenId = 0;

    public AktivitaetenverwaltungEinstellungService(IGrunddatenService grunddatenService, IBenutzerContext benutzerContext, IAlvedorContext ctx)
    {
        _grunddatenService = grunddatenService;
        _benutzerContext = benutzerContext;
        _ctx = ctx;
    }

    public async Task<DtoGrunddatenTransfer<DtoEinstellungen>> LoadEinstellungenAsync()
    {
        DtoEinstellungen einstellung = new DtoEinstellungen();
        var grunddaten = await _grunddatenService.LoadBenutzerbezogenAsync(SettingsKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
        // The id of 0 tells callers that no record exists yet.
        var grunddatenId = grunddaten == null ? 0 : grunddaten.Id;
        if (grunddaten != null)
        {
            einstellung = string.IsNullOrEmpty(grunddaten.GrdInhalt) ?
                new DtoEinstellungen()
                : JsonConvert.DeserializeObject<DtoEinstellungen>(grunddaten.GrdInhalt);
        }
        // Deserializing the JSON text "null" gives null, so the ?? still guarantees a settings
        // object.
        var result = new DtoGrunddatenTransfer<DtoEinstellungen>() { Id = grunddatenId, Grunddaten = einstellung ?? new DtoEinstellungen() };
        // This overwrites any time stored in the user's JSON, so the general setting always wins
        // on load.
        result.Grunddaten.DefaultWiedervorlageUhrzeit = await GetDefaultWiedervorlageUhrzeitAsync();
        return result;
    }

    public async Task<long> SaveEinstellungenAsync(long grunddatenId, DtoEinstellungen einstellungen)
    {
        // The lookup and the save share one serializable transaction. If anything throws before
        // Commit, disposal ends the transaction without committing it.
        using var tx = _ctx.OpenSerializableTransaction();

        if (grunddatenId == DefaultGrunddatenId)
        {
            // With a missing id, the existing record for this user and Mandant is looked up, so
            // saving targets it instead of relying on the caller's id.
            grunddatenId = await _grunddatenService.LoadIdByGrdSchluesselAsync(SettingsKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
        }

        var json = JsonConvert.SerializeObject(einstellungen);

        var grunddaten = new DtoGrunddaten
        {
            Id = grunddatenId,
            Benutzer = _benutzerContext.Anmeldekuerzel,
            GrdInhalt = json,
            GrdNummer = SettingsKey,
            Mandant = _benutzerContext.Mandant,
            Typ = GrunddatenTyp.Data
        };
        grunddatenId = await _grunddatenService.SaveAsync(grunddaten);
        tx.Commit();

        return grunddatenId;
    }

    public async Task<TimeSpan> GetDefaultWiedervorlageUhrzeitAsync()
    {
        var grdUhrzeitFaellig = (await _grunddatenService.LoadAllgemeinAsync(new[] { SettingsKeyDefaultTime })).FirstOrDefault();
        // A missing or empty entry falls back to "08:00".
        var inhalt = grdUhrzeitFaellig is not null && !string.IsNullOrEmpty(grdUhrzeitFaellig.GrdInhalt) ? grdUhrzeitFaellig.GrdInhalt : "08:00";
        var timeValid = TimeSpan.TryParse(inhalt, out TimeSpan defaultTime);
        // Unparsable content also falls back to 08:00. For example, "7:30" parses to 07:30, while
        // "7 Uhr" fails and gives 08:00.
        return timeValid ? defaultTime : new TimeSpan(8, 0, 0);
    }
}
