/*
 * Keeps each user's time-tracking favorites as one JSON list stored under a fixed key in the
 * per-user base data, scoped by the login abbreviation and client from the user context. Adding
 * and removing both read through LoadFavorites, change the list in memory and write the whole list
 * back with SaveAllFavorites. Loading is not read-only: it drops entries of unsupported kinds and
 * orders that no longer pass the booking settings, then stores the filtered list again. Every
 * write replaces the stored list inside a serializable transaction.
 */
using System.Transactions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Enums.Zeiterfassung;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services.Zeiterfassung;

/// <summary>
///     Service zum Verwalten der Zeiterfassungsfavoriten
/// </summary>
internal class ZeiterfassungFavoritenService : IZeiterfassungFavoritenService
{
    private readonly IBenutzerContext _benutzerContext;
    private readonly IAlvedorContext _ctx;
    private readonly IGrunddatenService _grunddatenService;
    private readonly ILogger<ZeiterfassungFavoritenService> _logger;
    private readonly IZeiterfassungEinstellungService _zeiterfassungEinstellungService;
    private readonly IZeiterfassungWartungService _zeiterfassungWartungService;
    /// <summary>
    /// Serves both as the lookup key when loading and as GrdNummer when saving, so the two stay
    /// identical and a save overwrites the record that was loaded.
    /// </summary>
    private const string FavoritesKey = "ZeitFavo";

    public ZeiterfassungFavoritenService
    (
        ILogger<ZeiterfassungFavoritenService> logger,
        IAlvedorContext ctx,
        IBenutzerContext benutzerContext,
        IGrunddatenService grunddatenService,
        IZeiterfassungEinstellungService zeiterfassungEinstellungService,
        IZeiterfassungWartungService zeiterfassungWartungService)
    {
        _logger = logger;
        _ctx = ctx;
        _benutzerContext = benutzerContext;
        _grunddatenService = grunddatenService;
        _zeiterfassungEinstellungService = zeiterfassungEinstellungService;
        _zeiterfassungWartungService = zeiterfassungWartungService;
    }

    /// <summary>
    /// Adds a favorite unless one with the same kind and the same number, compared
    /// case-insensitively under the current culture, already exists. LoadFavorites has already
    /// validated and saved, so the list written here is the validated list plus the new entry; the
    /// new entry itself is only checked against the booking settings on the next load.
    /// </summary>
    public async Task AddFavorite(DtoSearchResultZeiterfassungTermin favorite)
    {
        _logger.LogTrace("{Method} ({favorite}))", nameof(AddFavorite), favorite);

        if (favorite == null) throw new AlvedorArgumentException("Favorit darf nicht null sein.", nameof(favorite));

        var favorites = (await LoadFavorites()).ToList();
        if (favorites.Any(d => d.Vorgangsart == favorite.Vorgangsart &&
                               string.Equals(d.Vorgangsnummer, favorite.Vorgangsnummer,
                                   StringComparison.CurrentCultureIgnoreCase)))
        {
            // A duplicate causes no further write; for example project "p-100" counts as the same
            // favorite as "P-100".
            return;
        }

        favorites.Add(favorite);
        await SaveAllFavorites(favorites);
    }

    /// <summary>
    ///     Entfernen eines Favoriten
    /// </summary>
    public async Task RemoveFavorite(DtoSearchResultZeiterfassungTermin favorite)
    {
        _logger.LogTrace("{Method} ({favorite}))", nameof(RemoveFavorite), favorite);

        if (favorite == null) throw new AlvedorArgumentException("Favorit darf nicht null sein.", nameof(favorite));

        var favorites = (await LoadFavorites()).ToList();

        // Uses the same match as AddFavorite, so any case variant of the number finds the stored
        // entry; only the first match is removed.
        var toRemove = favorites.FirstOrDefault(d =>
            d.Vorgangsart == favorite.Vorgangsart &&
            string.Equals(d.Vorgangsnummer, favorite.Vorgangsnummer, StringComparison.CurrentCultureIgnoreCase));
        // No match means no second write beyond the one LoadFavorites already did.
        if (toRemove == null)
        {
            return;
        }

        favorites.Remove(toRemove);
        await SaveAllFavorites(favorites);
    }

    /// <summary>
    ///     Favoriten laden
    /// </summary>
    public async Task<IEnumerable<DtoSearchResultZeiterfassungTermin>> LoadFavorites()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadFavorites));

        // Null means no record exists yet for this user and client; nothing is written in that
        // case.
        var grd = await _grunddatenService.LoadBenutzerbezogenAsync(FavoritesKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);

        // nichts gefunden
        if (grd == null) return Array.Empty<DtoSearchResultZeiterfassungTermin>();

        List<DtoSearchResultZeiterfassungTermin> favorites;

        // Unreadable JSON is logged and the stored value is replaced by an empty list, so later
        // loads succeed instead of failing again; the caller receives that empty list.
        try
        {
            favorites = JsonConvert.DeserializeObject<List<DtoSearchResultZeiterfassungTermin>>(grd.GrdInhalt);
        }
        catch (Exception ex)
        {
            _logger.LogInformation("Favoriten konnten für Benutzer {benutzer}/{mandant} nicht deserialsiert werden: {message}",
                _benutzerContext.Anmeldekuerzel,
                _benutzerContext.Mandant,
                ex.Message);
            var newfavorites = new List<DtoSearchResultZeiterfassungTermin>();
            await SaveAllFavorites(newfavorites);

            return newfavorites;
        }

        // Deserializing the JSON literal null yields null rather than throwing; this returns empty
        // without rewriting the record.
        if (favorites == null) return Array.Empty<DtoSearchResultZeiterfassungTermin>();

        // Validierung
        favorites = await ValidateFavoriten(favorites.Where(f => f.Vorgangsart == SearchResultVorgangsart.Projekt ||
                                                            f.Vorgangsart == SearchResultVorgangsart.Regie ||
                                                            f.Vorgangsart == SearchResultVorgangsart.Wartung ||
                                                            f.Vorgangsart == SearchResultVorgangsart.Montageauftrag));

        return favorites;
    }

    /// <summary>
    /// Keeps only favorites whose order may still be booked, then persists the result.
    /// BuchungAufAbgeschlosseneAuftraege allows closed orders and
    /// BuchungAufNochNichtEingegangeAuftraege allows orders not yet received.
    /// </summary>
    private async Task<List<DtoSearchResultZeiterfassungTermin>> ValidateFavoriten(
        IEnumerable<DtoSearchResultZeiterfassungTermin> vorgangsFavoriten)
    {
        _logger.LogTrace("{Method} ({vorgangsFavoriten})", nameof(ValidateFavoriten), vorgangsFavoriten);

        // Numbers are grouped per kind so each source is queried once with a Contains filter;
        // Montageauftrag numbers are not collected because those favorites are kept without
        // lookup.
        var projekte = vorgangsFavoriten.Where(v => v.Vorgangsart == SearchResultVorgangsart.Projekt).Select(v => v.Vorgangsnummer).ToList();
        var regieauftraege = vorgangsFavoriten.Where(v => v.Vorgangsart == SearchResultVorgangsart.Regie).Select(v => v.Vorgangsnummer).ToList();
        var wartungsauftraege = vorgangsFavoriten.Where(v => v.Vorgangsart == SearchResultVorgangsart.Wartung).Select(v => v.Vorgangsnummer).ToList();

        var zeiterfassungseinstellungen = await _zeiterfassungEinstellungService.LoadEinstellungenAsync();

        var buchungAufNochNichtEingegangene =
            zeiterfassungseinstellungen.Grunddaten.BuchungAufNochNichtEingegangeAuftraege;
        var buchungAufAbgeschlossene = zeiterfassungseinstellungen.Grunddaten.BuchungAufAbgeschlosseneAuftraege;

        // Since && binds tighter than ||, the second bracket reads: setting on, or status is none
        // of NochNichtEingegangen, Gewonnen and Erfasst. Example: with both settings off a project
        // in status Gewonnen is excluded; with BuchungAufNochNichtEingegangeAuftraege on it is
        // kept unless it is Abgeschlossen.
        List<string> gueltigeProjekte = await _ctx.Projekt.Where(p =>
            projekte.Contains(p.ProjNr) &&
            (buchungAufAbgeschlossene ||
             p.AuftragStatus != ProjektHauptstatus.Abgeschlossen) &&
            (buchungAufNochNichtEingegangene ||
             p.AuftragStatus != ProjektHauptstatus.NochNichtEingegangen &&
             p.AuftragStatus != ProjektHauptstatus.Gewonnen &&
             p.AuftragStatus != ProjektHauptstatus.Erfasst))
            .Select(p => p.ProjNr).ToListAsync();
        // Same pattern for Regie orders, where Erstellt and NochNichtEingegangen count as not yet
        // received.
        List<string> gueltigeRegie = await _ctx.Regie.Where(r =>
            regieauftraege.Contains(r.ProjNr) &&
            (buchungAufAbgeschlossene ||
             r.AuftragStatus != RegieHauptStatus.Abgeschlossen) &&
            (buchungAufNochNichtEingegangene ||
             r.AuftragStatus != RegieHauptStatus.Erstellt &&
             r.AuftragStatus != RegieHauptStatus.NochNichtEingegangen))
            .Select(p => p.ProjNr).ToListAsync();
        IEnumerable<string> gueltigeWartung = await _zeiterfassungWartungService.GetGueltigeWartungsAuftraegeAsync(wartungsauftraege,
            buchungAufAbgeschlossene, buchungAufNochNichtEingegangene);

        // A favorite stays only if its number is in the valid list for its own kind, so a project
        // number found only among valid Regie orders is still dropped; input order is preserved.
        var ergebnis = vorgangsFavoriten.Where(p =>
                (p.Vorgangsart == SearchResultVorgangsart.Projekt && gueltigeProjekte.Contains(p.Vorgangsnummer)) ||
                (p.Vorgangsart == SearchResultVorgangsart.Regie && gueltigeRegie.Contains(p.Vorgangsnummer)) ||
                (p.Vorgangsart == SearchResultVorgangsart.Wartung && gueltigeWartung.Contains(p.Vorgangsnummer)) ||
                (p.Vorgangsart == SearchResultVorgangsart.Montageauftrag))
            .ToList();

        // Writes back even when nothing was filtered out, so every load that reaches validation
        // performs a save.
        await SaveAllFavorites(ergebnis);

        return ergebnis;
    }

    private async Task SaveAllFavorites(List<DtoSearchResultZeiterfassungTermin> favorites)
    {
        // Reading the existing id and saving happen inside the same serializable transaction.
        var tx = _ctx.OpenSerializableTransaction();

        try
        {
            // The id ties the save to the record already stored under this key, user and client,
            // so the JSON list replaces that record's content.
            long id = await _grunddatenService.LoadIdByGrdSchluesselAsync(FavoritesKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);

            var inhalt = JsonConvert.SerializeObject(favorites);

            var xmlFavoriten = new DtoGrunddaten
            {
                Id = id,
                Benutzer = _benutzerContext.Anmeldekuerzel,
                GrdInhalt = inhalt,
                GrdNummer = FavoritesKey,
                Mandant = _benutzerContext.Mandant,
                Typ = GrunddatenTyp.ZeitFavo
            };

            await _grunddatenService.SaveAsync(xmlFavoriten);
            // Commit is reached only if SaveAsync did not throw; otherwise the transaction is
            // disposed uncommitted and the exception propagates, also out of the catch block in
            // LoadFavorites.
            tx.Commit();
        }
        finally
        {
            tx?.Dispose();
        }
    }
}
