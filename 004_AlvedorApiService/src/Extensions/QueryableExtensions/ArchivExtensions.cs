/*
 * Builds archive queries step by step on IQueryable. The folder filter always excludes deleted
 * entries. The reference and search-term filters return the query untouched when their argument is
 * empty. The sort always orders by a key and then by Id, so callers can chain all four without
 * checks.
 */
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Archiv;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

/// <summary>
/// Filter und Sortierung der Archiveinträge (ArchivHeader).
/// </summary>
internal static class ArchivExtensions
{
    /// <summary>Nicht gelöschte Einträge des Verzeichnisses; Verzeichnis 0 (oder keins) heißt: alle Verzeichnisse.</summary>
    public static IQueryable<ArchivHeader> WhereArchivHeadersVerzeichnisId(this IQueryable<ArchivHeader> query, int? verzeichnisId)
    {
        // Deleted entries are dropped even when all folders are requested.
        query = query.Where(h => !h.Geloescht);
        // Example: null or 0 keeps every folder; 12 keeps only entries whose OrdnerId is 12,
        // without descending into subfolders.
        return verzeichnisId is null or 0 ? query : query.Where(h => h.OrdnerId == verzeichnisId);
    }

    /// <summary>
    /// Einträge, bei denen der Bezug Hauptvorgang, Bezug 1 oder 2, eine der Hauptadressen oder ein weiterer Bezug ist.
    /// Bei Wartungsanlagen zählt die Anlagenart mit, wenn sie angegeben ist.
    /// </summary>
    public static IQueryable<ArchivHeader> WhereArchivHeadersBezuege(this IQueryable<ArchivHeader> query, Bezugsart? bezugsart, string bezugsnummer, Anlagenart? bezugsartAnlage)
    {
        // A kind without a number, or a number without a kind, leaves the query unfiltered.
        if (bezugsart is null || string.IsNullOrEmpty(bezugsnummer))
        {
            return query;
        }

        var art = bezugsart.Value;
        // The plant kind only counts for Wartungsanlage; with any other kind, a passed
        // bezugsartAnlage is ignored, and null matches every plant kind.
        var anlagenart = art == Bezugsart.Wartungsanlage ? bezugsartAnlage : null;
        // The three address slots have no kind column, so they are compared only when the kind
        // searched for is Adresse.
        return query.Where(h =>
            (h.HVorgangsArt == art && h.HVorgangsNr == bezugsnummer && (anlagenart == null || h.HVorgangsArtWartung == anlagenart)) ||
            (h.HBezugsArt1 == art && h.HBezugsNr1 == bezugsnummer && (anlagenart == null || h.HBezugsArtWartung1 == anlagenart)) ||
            (h.HBezugsArt2 == art && h.HBezugsNr2 == bezugsnummer && (anlagenart == null || h.HBezugsArtWartung2 == anlagenart)) ||
            (art == Bezugsart.Adresse && (h.HAdrNrGes1 == bezugsnummer || h.HAdrNrGes2 == bezugsnummer || h.HAdrNrGes3 == bezugsnummer)) ||
            h.Relations.Any(r => r.BezugsArt == art && r.BezugsNr == bezugsnummer && (anlagenart == null || r.BezugsArtWartung == anlagenart)));
    }

    /// <summary>Einträge, deren Betreff, Bemerkung, Dokumenttyp, Benutzerfelder oder Dateinamen den Suchbegriff enthalten.</summary>
    public static IQueryable<ArchivHeader> WhereArchivHeadersSearchterm(this IQueryable<ArchivHeader> query, string searchterm)
    {
        if (string.IsNullOrWhiteSpace(searchterm))
        {
            return query;
        }

        // Leading and trailing blanks are removed before the substring match.
        var s = searchterm.Trim();
        // File names are matched across every revision of every file, not only the newest one.
        return query.Where(h => h.Betreff.Contains(s) || h.Bemerkung.Contains(s) || h.DokumentTyp.Contains(s) ||
                                h.Benutzerfeld1.Contains(s) || h.Benutzerfeld2.Contains(s) || h.Benutzerfeld3.Contains(s) ||
                                h.Benutzerfeld4.Contains(s) || h.Benutzerfeld5.Contains(s) ||
                                h.Files.Any(f => f.Revisions.Any(r => r.Dateiname.Contains(s))));
    }

    /// <summary>
    /// Ties are broken by Id in the same direction as the main key, so entries with equal values
    /// keep a fixed order; any value not listed sorts the newest created entries first.
    /// </summary>
    public static IQueryable<ArchivHeader> SortArchivHeaders(this IQueryable<ArchivHeader> query, ArchivSortierung sortierung) => sortierung switch
    {
        ArchivSortierung.AnlagezeitpunkAsc => query.OrderBy(h => h.ErstelltAm).ThenBy(h => h.Id),
        ArchivSortierung.BetreffDesc => query.OrderByDescending(h => h.Betreff).ThenByDescending(h => h.Id),
        ArchivSortierung.BetreffAsc => query.OrderBy(h => h.Betreff).ThenBy(h => h.Id),
        ArchivSortierung.DokumentenTypDesc => query.OrderByDescending(h => h.DokumentTyp).ThenByDescending(h => h.Id),
        ArchivSortierung.DokumentenTypAsc => query.OrderBy(h => h.DokumentTyp).ThenBy(h => h.Id),
        ArchivSortierung.HauptvorgangUndNrDesc => query.OrderByDescending(h => h.HVorgangsArt).ThenByDescending(h => h.HVorgangsNr).ThenByDescending(h => h.Id),
        ArchivSortierung.HauptvorgangUndNrAsc => query.OrderBy(h => h.HVorgangsArt).ThenBy(h => h.HVorgangsNr).ThenBy(h => h.Id),
        _ => query.OrderByDescending(h => h.ErstelltAm).ThenByDescending(h => h.Id)
    };
}
