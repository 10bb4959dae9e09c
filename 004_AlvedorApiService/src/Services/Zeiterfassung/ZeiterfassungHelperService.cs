/*
 * Builds one MontJournMonteureStunden journal row for a given journal header from a DtoZeitmeldung
 * time report. It first looks up the report's wage type to learn whether it is a wage, pause or
 * amount-pause type, then derives the duration from StdBzwAnzahl, shortens the person's name and
 * maps the fields onto a new entity. The passed DTO is changed along the way (Dauer,
 * PersonalName). The entity is only returned; this code neither adds it to the context nor saves
 * it.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Values.Zeiterfassung;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Zeiterfassung;

/// <summary>
/// Service für Zeiterfassung-Operationen.
/// </summary>
internal class ZeiterfassungHelperService : IZeiterfassungHelperService
{
    private readonly ILogger<ZeiterfassungService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IBenutzerContext _benutzerContext;
    /// <summary>
    /// Reports carrying this activity key are a time-of-day kind rather than an activity, so their
    /// TaetigkeitenId stays null.
    /// </summary>
    private const int TageszeitTaetigkeitsschluessel = -99;
    private const int MaxLengthPersonalname = 50;

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="logger">Der <see cref="ILogger"/>.</param>
    /// <param name="ctx">Der <see cref="IAlvedorContext"/>.</param>
    /// <param name="benutzerContext">Kontext mit Benutzerinformationen</param>
    public ZeiterfassungHelperService(ILogger<ZeiterfassungService> logger, IAlvedorContext ctx, IBenutzerContext benutzerContext)
    {
        _logger = logger;
        _ctx = ctx;
        _benutzerContext = benutzerContext;
    }

    /// <summary>
    /// Asynchrone Methode zum Erstellen einer Montageauftragsjournal-Entität basierend auf Zeitmeldungsdaten.
    /// </summary>
    /// <param name="headerId">Die Header-ID des Journals.</param>
    /// <param name="zeitmeldung">Die Zeitmeldungsdaten.</param>
    /// <param name="zuordnungenTaetigkeitKostenart">Zuordnungen von Tätigkeiten zu Kostenarten.</param>
    /// <returns>Die erstellte Montageauftragsjournal-Entität.</returns>
    public async Task<MontJournMonteureStunden> CreateMontJournMonteureStundenEntityAsync(int headerId, DtoZeitmeldung zeitmeldung,
        IDictionary<int, int> zuordnungenTaetigkeitKostenart)
    {
        _logger.LogTrace("{Method} ({headerId}, {zeitmeldung}, {zuordnungenTaetigkeitKostenart}))", nameof(CreateMontJournMonteureStundenEntityAsync),
            headerId, zeitmeldung, zuordnungenTaetigkeitKostenart);

        // The lookup result is used only further down to zero Minuten.
        var zeitmeldungLpa = await CheckLohnartBetragsPauselohnartAsync(zeitmeldung.Lohnart);

        // Dauer anhand StdBzwAnzahl berechnen (entspricht S1-Berechnung in MAS)
        if (zeitmeldung.StdBzwAnzahl.HasValue)
        {
            // Overwrites any Dauer sent by the client, e.g. StdBzwAnzahl 1.5 gives 1:30, so
            // Stunden 1.5 and Minuten 90; without a value the given Dauer is kept.
            zeitmeldung.Dauer = TimeSpan.FromHours((double)zeitmeldung.StdBzwAnzahl.Value);
        }

        // The shortened name is written back into the caller's DTO and then copied to PersName.
        zeitmeldung.PersonalName = zeitmeldung.PersonalName.ShortenString(MaxLengthPersonalname);

        // With no Dauer, Stunden and Minuten are 0; Minuten truncates, so 90.9 minutes gives 90.
        // ErmBetrag is null when StdBzwAnzahl has none. Activities without a cost-type mapping get
        // KoArt 90. AusZeitApp is Direkt only when the logged-in user's personnel number equals
        // the reported one.
        var neuerEintrag = new MontJournMonteureStunden
        {
            MontJournId = headerId,
            Datum = zeitmeldung.Datum,
            Von = zeitmeldung.Start.ToString(),
            Bis = zeitmeldung.Ende.ToString(),
            Stunden = zeitmeldung.Dauer?.TotalHours ?? 0,
            Minuten = (int)(zeitmeldung.Dauer?.TotalMinutes ?? 0),
            LohnartId = zeitmeldung.Lohnart,
            LATStart = zeitmeldung.LatStart == null ? null : (double)zeitmeldung.LatStart,
            LATStop = zeitmeldung.LatStop == null ? null : (double)zeitmeldung.LatStop,
            LONStart = zeitmeldung.LonStart == null ? null : (double)zeitmeldung.LonStart,
            LONStop = zeitmeldung.LonStop == null ? null : (double)zeitmeldung.LonStop,
            FixBetrag = zeitmeldung.Einzelbetrag,
            ErmBetrag = zeitmeldung.Einzelbetrag * zeitmeldung.StdBzwAnzahl,
            Bemerkung = zeitmeldung.Bemerkung,
            KoArt = zuordnungenTaetigkeitKostenart.TryGetValue(zeitmeldung.TaetigkeitSchluessel, out var kostenart) ? kostenart : 90,

            CreateUser = _benutzerContext.Anmeldekuerzel,
            CreateDate = DateTime.Now,
            PersName = zeitmeldung.PersonalName,
            PersNr = zeitmeldung.PersonalNr,
            Uebergeben = false,

            AusZeitApp = _benutzerContext.Personalnummer == zeitmeldung.PersonalNr ? ZeitAppHerkunft.Direkt : ZeitAppHerkunft.IndirektUeberMontMeldungen
        };
        // For wage, pause and amount-pause types only Minuten is cleared; Stunden keeps the
        // computed hours.
        if (zeitmeldungLpa)
        {
            neuerEintrag.Minuten = 0;
        }
        if (zeitmeldung.TaetigkeitSchluessel != TageszeitTaetigkeitsschluessel)
        {
            neuerEintrag.TaetigkeitenId = zeitmeldung.TaetigkeitSchluessel;
        }
        else // Tageszeitart!
        {
            neuerEintrag.TaetigkeitenId = null;
        }

        return neuerEintrag;
    }


    /// <summary>
    /// Returns false for an unknown wage type id, and true only for the markers Lohnart, Pause and
    /// BetragsPause.
    /// </summary>
    private async Task<bool> CheckLohnartBetragsPauselohnartAsync(int lohnartId)
    {
        var lohnart = await _ctx.LohnArten.FirstOrDefaultAsync(e => e.LohnArt == lohnartId);

        if (lohnart == null)
        {
            return false;
        }

        return lohnart.VerarbMerker == VerarbeitungsMerker.Lohnart
               || lohnart.VerarbMerker == VerarbeitungsMerker.Pause
               || lohnart.VerarbMerker == VerarbeitungsMerker.BetragsPause;
    }
}
