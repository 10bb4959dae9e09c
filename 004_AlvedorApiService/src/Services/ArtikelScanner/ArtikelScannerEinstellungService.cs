/*
 * Stores two article-scanner settings as Grunddaten entries for each signed-in user and Mandant.
 * The current Lager is kept as an invariant integer string under ASCANLAGER, and a Guid with the
 * day it was written is kept under ASCANGUID. Loads go through LoadInhaltAsync and saves through
 * SaveInhaltAsync, both keyed by the Anmeldekuerzel and Mandant from IBenutzerContext. Content
 * that is missing or cannot be parsed loads as null instead of throwing.
 */
using System.Globalization;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.ArtikelScanner.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.ArtikelScanner;

/// <summary>
/// Einstellungen des Artikelscanners je Benutzer in den Grunddaten: das zuletzt gewählte Lager und die Guid, mit der am Tag gebucht wurde ("guid|yyyy-MM-dd").
/// </summary>
internal class ArtikelScannerEinstellungService : IArtikelScannerEinstellungService
{
    private const string GrdKeyLager = "ASCANLAGER";
    private const string GrdKeyGuid = "ASCANGUID";
    private const string DatumFormat = "yyyy-MM-dd";

    private readonly ILogger<ArtikelScannerEinstellungService> _logger;
    private readonly IGrunddatenService _grunddatenService;
    private readonly IBenutzerContext _benutzerContext;

    public ArtikelScannerEinstellungService(ILogger<ArtikelScannerEinstellungService> logger, IGrunddatenService grunddatenService, IBenutzerContext benutzerContext)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
        _benutzerContext = benutzerContext;
    }

    public async Task<DtoValue<int?>> LoadAktuellesLagerAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadAktuellesLagerAsync));

        var inhalt = await LoadInhaltAsync(GrdKeyLager);
        // A missing entry or text such as "abc" returns null itself, not a DtoValue that holds
        // null.
        return int.TryParse(inhalt, out var lagerId) ? new DtoValue<int?>(lagerId) : null;
    }

    public Task SaveAktuellesLagerAsync(DtoValue<int> lagerId)
    {
        _logger.LogTrace("{Method} ({lagerId})", nameof(SaveAktuellesLagerAsync), lagerId?.Value);
        // A null argument stores null as the content.
        return SaveInhaltAsync(GrdKeyLager, lagerId?.Value.ToString(CultureInfo.InvariantCulture));
    }

    public Task InsertGuidAsync(Guid guid)
    {
        _logger.LogTrace("{Method} ({guid})", nameof(InsertGuidAsync), guid);
        // Stored as "<guid>|yyyy-MM-dd" with today's local date. The default Guid text contains no
        // '|', so LoadGuidAsync can split it back into exactly two parts.
        return SaveInhaltAsync(GrdKeyGuid, $"{guid}|{DateTime.Today.ToString(DatumFormat, CultureInfo.InvariantCulture)}");
    }

    public async Task<(Guid Guid, DateTime GuidDatum)?> LoadGuidAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadGuidAsync));

        var teile = (await LoadInhaltAsync(GrdKeyGuid))?.Split('|');
        // Content with no '|', with more than one '|', with an unparsable Guid or with a date not
        // exactly in yyyy-MM-dd form yields null.
        if (teile is not { Length: 2 } || !Guid.TryParse(teile[0], out var guid) ||
            !DateTime.TryParseExact(teile[1], DatumFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var datum))
        {
            return null;
        }

        return (guid, datum);
    }

    private async Task<string> LoadInhaltAsync(string grdNummer)
        => (await _grunddatenService.LoadBenutzerbezogenAsync(grdNummer, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant))?.GrdInhalt;

    private async Task SaveInhaltAsync(string grdNummer, string inhalt)
    {
        // Looks up the id of the user's existing entry for this key and sends it with the record,
        // so once an entry exists, each save of that key refers to it.
        var id = await _grunddatenService.LoadIdByGrdSchluesselAsync(grdNummer, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
        await _grunddatenService.SaveAsync(new DtoGrunddaten
        {
            Id = id,
            GrdNummer = grdNummer,
            GrdInhalt = inhalt,
            Benutzer = _benutzerContext.Anmeldekuerzel,
            Mandant = _benutzerContext.Mandant,
            Typ = GrunddatenTyp.Data
        });
    }
}
