/*
 * Builds the order settings object from master data entries, using IGrunddatenService and fixed
 * keys. Three entries are general, and the default supplier is read per user and tenant from the
 * current user context. Each loader returns a fixed default or null when its entry is missing,
 * empty or unusable. The exception is the activity type, which is converted without a guard.
 * LoadEinstellungenAsync awaits the loaders one after another and puts their results into a single
 * DtoEinstellungen.
 */
using Alvedor.Api.Service.Dto.LieferscheinApp;
using Alvedor.Api.Service.Services.Bestellwesen.Contracts;

namespace Alvedor.Api.Service.Services.Bestellwesen;

using Contracts;
using Enums.LieferscheinApp;
using Alvedor.Api.Service.Security.Contracts;
using Microsoft.Extensions.Logging;
using Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

internal class BestellungEinstellungService : IBestellungEinstellungService
{
    private readonly ILogger<BestellungEinstellungService> _logger;
    private readonly IGrunddatenService _grunddatenService;
    private readonly IBenutzerContext _benutzerContext;

    /// <summary>
    /// Keys into master data. The general options entry is a positional string, and only one of its
    /// characters is read here.
    /// </summary>
    private const string SettingsKeyGeneralBestellwesenOptions = "BEST0010";
    private const string SettingsKeyStandardLieferant = "BEST0016";
    private const string SettingsKeyBestellKommissionsAdresseAus = "BESTKomAdrAus";
    private const string SettingsKeyAktivitaetenArtIdBeiLieferung = "BEST0018";

    public BestellungEinstellungService(IGrunddatenService grunddatenService, IBenutzerContext benutzerContext, ILogger<BestellungEinstellungService> logger)
    {
        _grunddatenService = grunddatenService;
        _benutzerContext = benutzerContext;
        _logger = logger;
    }

    public async Task<DtoEinstellungen> LoadEinstellungenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadEinstellungenAsync));
        return new()
        {
            KommissionsadresseAus = await LoadKommissionsadresseHerkunftAsync(),
            LieferadresseAusFirmenstamm = await LoadLieferAdresseAusFirmenstammAsync(),
            StandardLieferant = await LoadStandardLieferantAsync(),
            AktivitaetenArtIdBeiLieferung = await LoadAktivitaetenArtIdBeiLieferungAsync()
        };
    }

    public async Task<int?> LoadAktivitaetenArtIdBeiLieferungAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadAktivitaetenArtIdBeiLieferungAsync));
        // Only the first general entry is used. No entry or empty content means no activity type
        // is set.
        var person = (await _grunddatenService.LoadAllgemeinAsync(SettingsKeyAktivitaetenArtIdBeiLieferung)).FirstOrDefault();
        if (person == null || string.IsNullOrEmpty(person.GrdInhalt))
        {
            return null;
        }

        // Content that is not a number is not caught here, so Convert.ToInt32 throws a
        // FormatException to the caller.
        return Convert.ToInt32(person.GrdInhalt);
    }

    private async Task<string> LoadStandardLieferantAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadStandardLieferantAsync));
        // The entry is keyed by the user's login short name and tenant. A missing entry gives
        // null, and so does the content itself.
        var benutzerLieferant =
            await _grunddatenService.LoadBenutzerbezogenAsync(SettingsKeyStandardLieferant, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
        return benutzerLieferant?.GrdInhalt;
    }

    private async Task<KommissionsadresseAus> LoadKommissionsadresseHerkunftAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadKommissionsadresseHerkunftAsync));
        var person = (await _grunddatenService.LoadAllgemeinAsync(SettingsKeyBestellKommissionsAdresseAus)).FirstOrDefault();
        if (person == null || string.IsNullOrEmpty(person.GrdInhalt))
        {
            return KommissionsadresseAus.Kommissionsadresse;
        }

        // Enum.TryParse takes member names case-sensitively, and it also takes any numeric string.
        // A number outside the enum still parses, which is why the defined check follows.
        if (!Enum.TryParse(typeof(KommissionsadresseAus), person.GrdInhalt, out object data))
        {
            return KommissionsadresseAus.Kommissionsadresse;
        }

        // Example: content "7" parses, but if 7 is not a member, the default "Kommissionsadresse"
        // is returned.
        return data == null ? KommissionsadresseAus.Kommissionsadresse : Enum.IsDefined(typeof(KommissionsadresseAus), data) ? (KommissionsadresseAus)data : KommissionsadresseAus.Kommissionsadresse;
    }

    private async Task<LieferadresseAusFirmenstamm> LoadLieferAdresseAusFirmenstammAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadLieferAdresseAusFirmenstammAsync));
        var person = (await _grunddatenService.LoadAllgemeinAsync(SettingsKeyGeneralBestellwesenOptions)).FirstOrDefault();
        if (person == null || string.IsNullOrEmpty(person.GrdInhalt))
        {
            return LieferadresseAusFirmenstamm.Nie;
        }

        // The setting sits at the fifth character, index 4, so a shorter string has no value and
        // falls back to "Nie".
        if (person.GrdInhalt.Length < 5)
        {
            return LieferadresseAusFirmenstamm.Nie;
        }

        // Example: for "00102", the character '2' is parsed as a numeric value. It is kept only if
        // the enum defines it.
        if (!Enum.TryParse(typeof(LieferadresseAusFirmenstamm), person.GrdInhalt[4].ToString(), out object data))
        {
            return LieferadresseAusFirmenstamm.Nie;
        }

        return data == null ? LieferadresseAusFirmenstamm.Nie : Enum.IsDefined(typeof(LieferadresseAusFirmenstamm), data)
            ? (LieferadresseAusFirmenstamm)data
            : LieferadresseAusFirmenstamm.Nie;
    }
}
