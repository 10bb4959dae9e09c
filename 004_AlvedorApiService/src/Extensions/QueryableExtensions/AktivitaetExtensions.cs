using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

/// <summary>
/// Filter für Aktivitäten.
/// </summary>
public static class AktivitaetExtensions
{
    /// <summary>
    /// Aktivitäten, die der Benutzer sehen darf: seine eigenen (Eigentümer oder beteiligt) und, wenn er das Recht auf
    /// die Aktivitäten anderer Benutzer hat, auch deren nicht private.
    /// </summary>
    public static IQueryable<WflowAktivitaeten> WhereRechtAufNichtEigeneAktivtaeten(this IQueryable<WflowAktivitaeten> query, DtoRecht rechtAufNichtEigeneAktivitaeten, string anmeldekuerzel)
    {
        // A missing right, or a level below Lesen, limits the result to the user's own activities.
        // Privat null counts as not private.
        var andereSichtbar = rechtAufNichtEigeneAktivitaeten != null && rechtAufNichtEigeneAktivitaeten.Level >= RechtLevel.Lesen;
        return query.Where(a =>
            a.EigentuemerId == anmeldekuerzel ||
            a.Users.Any(u => u.BenutzerId == anmeldekuerzel) ||
            (andereSichtbar && a.Privat != true));
    }
}
