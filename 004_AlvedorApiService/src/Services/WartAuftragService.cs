/*
 * Builds a deferred database query that searches maintenance orders, and supplies display texts
 * for their statuses. CreateSearchQueryAsync first checks the caller's maintenance rights through
 * IRechtService. It then narrows WartAuftraege by every word of the search term across order,
 * address and category fields. Finally it applies any address restrictions the rights service
 * produces. The returned query is not executed here, and null signals that no search should run.
 */
using System.Linq.Expressions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Service.Services;

class WartAuftragService : IWartAuftragService
{
    private readonly IAlvedorContext _ctx;
    private readonly IRechtService _rechtService;

    public WartAuftragService(IAlvedorContext ctx, IRechtService rechtService)
    {
        _ctx = ctx;
        _rechtService = rechtService;
    }

    /// <summary>
    /// Returns null for a blank term or missing rights, so callers must tell the case of no query
    /// apart from an empty result.
    /// </summary>
    public async Task<IQueryable<WartAuftraege>?> CreateSearchQueryAsync(string? searchTerm)
    {
        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            return null;
        }

        // Access needs both the menu and the master data right at level Lesen or higher. Any
        // loaded right below Lesen denies access, while rights that are not returned at all do not
        // block it.
        var isAllowedForWartung = !(await _rechtService.LoadRechteByIdsAsync(Recht.Wartung_Menu_Anzeigen, Recht.Wartung_Stammdaten_Anzeigen))
            .Any(r => r.Level < RechtLevel.Lesen);

        if (!isAllowedForWartung)
        {
            return null;
        }

        IQueryable<WartAuftraege> query = _ctx.WartAuftraege.AsQueryable();

        // Splits on single spaces and chains one Where per word, so words combine with AND and the
        // fields checked for one word combine with OR. Example: "Meier 12" keeps orders where some
        // field contains Meier and some field, possibly a different one, contains 12.
        query = searchTerm.Split(" ")
            .Aggregate(query, (current, term) => current
                .Where(p => p.AuftragsNr.Contains(term)
                            || p.AnlagenNr.Contains(term)
                            || p.Betreff.Contains(term)
                            || p.Anlage.AnlagenAdresse.AdrNrGes.Contains(term)
                            || p.Anlage.AnlagenAdresse.Name.Contains(term)
                            || p.Anlage.AnlagenAdresse.Strasse.Contains(term)
                            || p.Anlage.AnlagenAdresse.Zusatz.Contains(term)
                            || p.Anlage.EigentuemerAdresse.AdrNrGes.Contains(term)
                            || p.Anlage.EigentuemerAdresse.Name.Contains(term)
                            || p.Anlage.EigentuemerAdresse.Strasse.Contains(term)
                            || p.Anlage.EigentuemerAdresse.Zusatz.Contains(term)
                            || p.Anlage.MieterAdresse.AdrNrGes.Contains(term)
                            || p.Anlage.MieterAdresse.Name.Contains(term)
                            || p.Anlage.MieterAdresse.Strasse.Contains(term)
                            || p.Anlage.MieterAdresse.Zusatz.Contains(term)
                            || p.Anlage.HausverwalterAdresse.AdrNrGes.Contains(term)
                            || p.Anlage.HausverwalterAdresse.Name.Contains(term)
                            || p.Anlage.HausverwalterAdresse.Strasse.Contains(term)
                            || p.Anlage.HausverwalterAdresse.Zusatz.Contains(term)
                            || p.Anlage.HausmeisterAdresse.AdrNrGes.Contains(term)
                            || p.Anlage.HausmeisterAdresse.Name.Contains(term)
                            || p.Anlage.HausmeisterAdresse.Strasse.Contains(term)
                            || p.Anlage.HausmeisterAdresse.Zusatz.Contains(term)
                            || p.Anlage.PaechterAdresse.AdrNrGes.Contains(term)
                            || p.Anlage.PaechterAdresse.Name.Contains(term)
                            || p.Anlage.PaechterAdresse.Strasse.Contains(term)
                            || p.Anlage.PaechterAdresse.Zusatz.Contains(term)
                            || p.Anlage.RechnungsAdresse.AdrNrGes.Contains(term)
                            || p.Anlage.RechnungsAdresse.Name.Contains(term)
                            || p.Anlage.RechnungsAdresse.Strasse.Contains(term)
                            || p.Anlage.RechnungsAdresse.Zusatz.Contains(term)
                            || p.ExtAuftragsNr.Contains(term)
                            || p.Auftraggeber.Contains(term)
                            || p.Kategorie.KategorieBez.Contains(term)
                ));

        // Each restriction is an extra filter expression applied with Where; a null result leaves
        // the query unfiltered by address.
        var adressbeschraenkungen =
            await _rechtService.ErzeugeBeschraenkterWartAuftragAdresszugriffAsync();

        if (adressbeschraenkungen != null)
        {
            query = adressbeschraenkungen.Aggregate(query,
                (current, beschraenkung) => current
                    .Where(beschraenkung));
        }

        return query;
    }

    /// <summary>
    /// A new dictionary is created on each call, so callers may change it; status values missing
    /// from it have no display text.
    /// </summary>
    public IDictionary<WartAuftragStatus, string> GetWartAuftragStatusLookup()
    {
        return new Dictionary<WartAuftragStatus, string>
        {
            { WartAuftragStatus.Angebot, "Angebot" },
            { WartAuftragStatus.Angelegt, "Angelegt" },
            { WartAuftragStatus.AuftragGedruckt, "Auftrag gedruckt" },
            { WartAuftragStatus.PositionenAngelegt, "Positionen angelegt" },
            { WartAuftragStatus.RechnungFreigegeben, "Rechnung freigegeben" },
            { WartAuftragStatus.RechnungGedruckt, "Rechnung gedruckt" },
            { WartAuftragStatus.OhneRechnungAbgeschlossen, "Ohne Rechnung abgeschlossen" },
        };
    }
}
