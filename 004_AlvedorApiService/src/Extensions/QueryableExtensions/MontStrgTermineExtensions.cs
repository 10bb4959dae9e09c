using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

/// <summary>
/// Filter und Sortierung für Termine.
/// </summary>
public static class MontStrgTermineExtensions
{
    /// <summary>
    /// Termine, die sich mit dem Zeitraum von <paramref name="von"/> bis <paramref name="bis"/> überschneiden;
    /// eine Überschneidung von höchstens <paramref name="toleranzTicks"/> (z. B. eine Minute) zählt nicht.
    /// </summary>
    public static IQueryable<MontStrgTermine> WhereIstTerminVonBisInnerhalb(this IQueryable<MontStrgTermine> query, DateTime von, DateTime bis, long toleranzTicks = 0)
    {
        // The tolerance shrinks the window from both ends. For 8:00 to 9:00 with one minute, the
        // window becomes 8:01 to 8:59, so a Termin ending at 8:01 does not count.
        var beginn = von.AddTicks(toleranzTicks);
        var ende = bis.AddTicks(-toleranzTicks);
        // The comparisons are strict: a Termin ending exactly at von, or starting exactly at bis,
        // does not overlap.
        return query.Where(t => t.TerminVon < ende && t.TerminBis > beginn);
    }

    /// <summary>Termine, an denen der Benutzer (Anmeldekürzel) oder der Mitarbeiter (Personalnummer) teilnimmt.</summary>
    public static IQueryable<MontStrgTermine> WhereIstTerminTeilnehmer(this IQueryable<MontStrgTermine> query, string anmeldekuerzel, int personalnummer)
    {
        // PersNr is compared as text, so the number is turned into its string form first.
        var persNr = personalnummer.ToString();
        return query.Where(t => t.MontStrgPers.Any(p =>
            (p.PersNr == anmeldekuerzel && p.PersArt == Persart.Benutzer) ||
            (p.PersNr == persNr && p.PersArt == Persart.PersonalNummer)));
    }

    /// <summary>
    /// Termine des Teilnehmers und, wenn es ihn gibt, seines korrespondierenden Teilnehmers
    /// (Benutzer ↔ Mitarbeiter derselben Person).
    /// </summary>
    public static IQueryable<MontStrgTermine> WhereIstTerminTeilnehmerUndKorrespondierend(this IQueryable<MontStrgTermine> query,
        bool mitKorrespondierendem, string teilnehmer, Persart persart, string korrPersNr, Persart? korrPersArt)
        => query.Where(t => t.MontStrgPers.Any(p =>
            (p.PersNr == teilnehmer && p.PersArt == persart) ||
            (mitKorrespondierendem && p.PersNr == korrPersNr && p.PersArt == korrPersArt)));

    /// <summary>Termine, die weder erledigt noch abgesagt sind.</summary>
    public static IQueryable<MontStrgTermine> WhereTerminNochOffen(this IQueryable<MontStrgTermine> query)
        => query.Where(t => t.Status != TerminStatus.Erledigt && t.Status != TerminStatus.Abgesagt);

    /// <summary>Nach Beginn sortiert (bei <paramref name="absteigend"/> der neueste zuerst), dann nach Termin-Id.</summary>
    public static IOrderedQueryable<MontStrgTermine> OrderByTermine(this IQueryable<MontStrgTermine> query, bool absteigend = false)
        => absteigend
            ? query.OrderByDescending(t => t.TerminVon).ThenByDescending(t => t.TerminId)
            : query.OrderBy(t => t.TerminVon).ThenBy(t => t.TerminId);
}
