/*
 * Builds the general mobile-fitter settings DTO from stored base-data records.
 * LoadEinstellungenAllgemeinAsync fetches five keyed records in one call and lets
 * ParseAllgmeinSettings create the DTO from the semicolon-separated MOBAllgemein record. It then
 * sets the flag and day-count properties from the other records and adds a text-module restriction
 * loaded for the current user's Mandant.
 */
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Service.Dto.Mobilermonteur;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

internal class MobilerMonteurEinstellungService :  IMobilerMonteurEinstellungService
{

    /// <summary>
    /// These are record numbers (GrdNummer); all but Textbausteine are requested together in one
    /// call.
    /// </summary>
    private const string PresignKey = "MMV2_Presign";
    private const string ErlKennKey = "MMV2_ErlKenn";
    private const string AllgemeinKey = "MOBAllgemein";
    private const string XTageZurueck = "MMV2_XTageZurueck";
    private const string XTageZurueckAnzahl = "MMV2_XTageAnzahl";
    private const string Textbausteine = "MOBTexteMobV2";
    private readonly ILogger<IMobilerMonteurEinstellungService> _logger;
    private readonly IGrunddatenService _grunddatenService;
    private readonly IBenutzerContext _benutzerContext;

    public MobilerMonteurEinstellungService(ILogger<IMobilerMonteurEinstellungService> logger, IGrunddatenService grunddatenService, IBenutzerContext benutzerContext)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
        _benutzerContext = benutzerContext;
    }

    public async Task<DtoMobAllgemeineSettings> LoadEinstellungenAllgemeinAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadEinstellungenAllgemeinAsync));

        var grunddaten = (await _grunddatenService.LoadAllgemeinAsync(PresignKey, ErlKennKey, AllgemeinKey, XTageZurueck, XTageZurueckAnzahl)).ToList();
        // Parsing runs first because it creates the DTO that the following assignments complete.
        var allgemeineEinstellungen = ParseAllgmeinSettings(grunddaten);
        allgemeineEinstellungen.VorabunterschriftZulaessig = grunddaten.Parse(PresignKey);
        allgemeineEinstellungen.ArbeitErledigtPflicht = grunddaten.Parse(ErlKennKey);
        allgemeineEinstellungen.ArbeitszeitZurueckerfassenErlaubt = grunddaten.Parse(XTageZurueck);
        // A missing or empty record gives 0; any other content goes through Convert.ToInt32, so
        // "14" gives 14 and non-numeric text throws a FormatException.
        allgemeineEinstellungen.ArbeitszeitZurueckerfassenAnzahlTage = !string.IsNullOrEmpty(grunddaten.FirstOrDefault(g => g.GrdNummer == XTageZurueckAnzahl)?.GrdInhalt) ? Convert.ToInt32(grunddaten.FirstOrDefault(g => g.GrdNummer == XTageZurueckAnzahl)?.GrdInhalt) : 0;
        // If there is no record for the Mandant, the restriction becomes an empty string rather
        // than null.
        allgemeineEinstellungen.TextbausteinBeschraenkung = (await _grunddatenService.LoadMandantenBezogenAsync(Textbausteine, _benutzerContext.Mandant))?.GrdInhalt ?? string.Empty;
        return allgemeineEinstellungen;
    }

    private DtoMobAllgemeineSettings ParseAllgmeinSettings(IEnumerable<Dto.Allgemein.DtoGrunddaten> grunddaten)
    {
        _logger.LogTrace("{Method} ({grunddaten})", nameof(ParseAllgmeinSettings), grunddaten);

        // The key match ignores case under the current culture, and without a match a default DTO
        // is returned.
        var settings = grunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, AllgemeinKey, StringComparison.CurrentCultureIgnoreCase));
        if (settings == null)
        {
            return new DtoMobAllgemeineSettings();
        }

        var splits = settings.GrdInhalt.Split(';');
        // Fewer than ten fields also yields defaults, although only index 2 is read:
        // "0;0;1;0;0;0;0;0;0;0" sets the flag to true, while "0;0;1" leaves it false.
        if (splits.Length < 10)
        {
            return new DtoMobAllgemeineSettings();
        }

        return new DtoMobAllgemeineSettings
        {
            AusgefuehrteArbeitenAlsErsteTextpositionUebertragen = splits[2].Equals("1")
        };
    }

}
