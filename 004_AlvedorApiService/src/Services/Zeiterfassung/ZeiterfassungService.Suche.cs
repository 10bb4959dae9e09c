/*
 * Searches three kinds of booking targets (projects, Regie and maintenance orders from RegieBase,
 * and assembly orders) for a term and merges the hits into one list, newest first. Whether a hit
 * counts as bookable depends on two flags from the Zeiterfassung settings, which are loaded again
 * on every search. The active search runs the lookup twice, once for bookable hits and once only
 * to learn whether any non-bookable hits exist, while the inactive search runs it once.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using MontageauftragStatus = Alvedor.Api.Model.Values.Montageauftrag.Status;

namespace Alvedor.Api.Service.Services.Zeiterfassung;

internal partial class ZeiterfassungService : IZeiterfassungService
{
    /// <summary>
    /// The limit applies to each of the three queries separately, so one search returns at most 150
    /// hits in total.
    /// </summary>
    private const int MaxSuchergebnisseJeVorgangsart = 50;

    /// <summary>
    /// Sucht die Vorgänge (Projekte, Regie- und Wartungsaufträge, Montageaufträge), auf die gebucht werden darf.
    /// </summary>
    public async Task<DtoSearchResultZeiterfassungKomplett> SearchVorgaengeAktiveAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchVorgaengeAktiveAsync), searchTerm);

        // The second call runs all three queries a second time and loads the settings again, only
        // so that the client can be told inactive hits exist.
        return new DtoSearchResultZeiterfassungKomplett
        {
            SearchResultZeiterfassung = await SucheVorgaengeAsync(searchTerm, buchbar: true),
            InaktiveVorhanden = (await SucheVorgaengeAsync(searchTerm, buchbar: false)).Any()
        };
    }

    /// <summary>
    /// Sucht die Vorgänge, auf die nach den Einstellungen nicht gebucht werden darf (noch nicht eingegangen oder abgeschlossen).
    /// </summary>
    public async Task<DtoSearchResultZeiterfassungKomplett> SearchVorgaengeInaktiveAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchVorgaengeInaktiveAsync), searchTerm);

        // The inactive list is what the client asks for after the active search reported hidden
        // matches, so the flag is fixed to false here.
        return new DtoSearchResultZeiterfassungKomplett
        {
            SearchResultZeiterfassung = await SucheVorgaengeAsync(searchTerm, buchbar: false),
            InaktiveVorhanden = false
        };
    }

    private async Task<List<DtoSearchResultZeiterfassung>> SucheVorgaengeAsync(string searchTerm, bool buchbar)
    {
        // An empty or whitespace-only term returns an empty list without loading settings or
        // touching the database. This also makes InaktiveVorhanden false in the active search.
        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            return [];
        }

        var einstellungen = (await _zeiterfassungEinstellungService.LoadEinstellungenAsync()).Grunddaten;
        var nichtEingegangeneBuchbar = einstellungen.BuchungAufNochNichtEingegangeAuftraege;
        var abgeschlosseneBuchbar = einstellungen.BuchungAufAbgeschlosseneAuftraege;
        var mapper = CreateMapperSearchVorgaenge();

        // `buchbar ==` splits the rows into complementary sets: true keeps rows the settings
        // allow, false keeps exactly the rest. Example: with abgeschlosseneBuchbar false, a
        // project with status Abgeschlossen gives false for the right-hand side, so it only
        // appears when buchbar is false.
        var projekte = await _ctx.Projekt
            .Where(p => p.ProjNr.Contains(searchTerm) || p.ProjBezeichnung.Contains(searchTerm))
            .Where(p => buchbar == ((nichtEingegangeneBuchbar || p.AuftragStatus != ProjektHauptstatus.NochNichtEingegangen)
                                    && (abgeschlosseneBuchbar || p.AuftragStatus != ProjektHauptstatus.Abgeschlossen)))
            .OrderByDescending(p => p.ProjAnlage)
            .Take(MaxSuchergebnisseJeVorgangsart)
            .ProjectTo<DtoSearchResultZeiterfassung>(mapper)
            .ToListAsync();

        var regieUndWartung = await _ctx.RegieBase
            .Where(r => r.ProjNr.Contains(searchTerm) || r.ProjBezeichnung.Contains(searchTerm))
            .Where(r => buchbar == ((nichtEingegangeneBuchbar || r.AuftragStatus != RegieHauptStatus.NochNichtEingegangen)
                                    && (abgeschlosseneBuchbar || r.AuftragStatus != RegieHauptStatus.Abgeschlossen)))
            .OrderByDescending(r => r.ProjAnlage)
            .Take(MaxSuchergebnisseJeVorgangsart)
            .ProjectTo<DtoSearchResultZeiterfassung>(mapper)
            .ToListAsync();

        // Assembly orders only check the closed setting; the not-yet-received flag plays no part
        // here. The enum comparison relies on numeric order, so Erledigt and every status value
        // above it count as closed.
        var montageauftraege = await _ctx.MontJourn
            .Where(m => m.Montageauftragsnummer.Contains(searchTerm) || m.Betreff.Contains(searchTerm))
            .Where(m => buchbar == (abgeschlosseneBuchbar || m.Status < MontageauftragStatus.Erledigt))
            .OrderByDescending(m => m.CreateDate)
            .Take(MaxSuchergebnisseJeVorgangsart)
            .ProjectTo<DtoSearchResultZeiterfassung>(mapper)
            .ToListAsync();

        // The three lists are merged and sorted in memory. Each was cut to its own newest 50
        // before merging, so this is not a global top-N across all kinds.
        return projekte.Concat(regieUndWartung).Concat(montageauftraege).OrderByDescending(v => v.Anlage).ToList();
    }
}
