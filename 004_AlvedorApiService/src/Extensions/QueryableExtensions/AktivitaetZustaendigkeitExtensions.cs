using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Enums.Aktivitaeten;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

/// <summary>
/// Filter der Aktivitätenverwaltung nach der Zuständigkeit des Benutzers.
/// </summary>
internal static class AktivitaetZustaendigkeitExtensions
{
    /// <summary>
    /// Zuständig: offene Aktivitäten des Benutzers, deren Wiedervorlage erreicht ist. Zur Info: Aktivitäten, über die er informiert ist und die er
    /// noch nicht bestätigt hat. Delegiert und unerledigt: offene Aktivitäten, die er an andere abgegeben hat.
    /// </summary>
    public static IQueryable<WflowAktivitaeten> WhereInfoOderZustaendig(this IQueryable<WflowAktivitaeten> query, ZustaendigkeitAktivitaetenVerwaltung zustaendigkeit, string benutzerkuerzel, DateTime? datumWiedervorlage)
    {
        // ZurInfoUndZustaendig sets both flags. Any other value, including DelegiertUndUnerledigt,
        // leaves both false.
        var zustaendig = zustaendigkeit is ZustaendigkeitAktivitaetenVerwaltung.Zustaendig or ZustaendigkeitAktivitaetenVerwaltung.ZurInfoUndZustaendig;
        var zurInfo = zustaendigkeit is ZustaendigkeitAktivitaetenVerwaltung.ZurInfo or ZustaendigkeitAktivitaetenVerwaltung.ZurInfoUndZustaendig;

        // Delegated activities are those the user owned before and passed on, and that are not yet
        // Erledigt.
        if (zustaendigkeit == ZustaendigkeitAktivitaetenVerwaltung.DelegiertUndUnerledigt)
        {
            return query.Where(a => a.VorherigerEigentuemer == benutzerkuerzel && a.EigentuemerId != benutzerkuerzel && a.Status != AktivitaetStatus.Erledigt);
        }

        // A missing date on either side lets the activity through; otherwise the due date must not
        // lie after datumWiedervorlage. Ok null counts as not yet confirmed. If both flags are
        // false, no row matches.
        return query.Where(a =>
            (zustaendig && a.EigentuemerId == benutzerkuerzel && a.Status != AktivitaetStatus.Erledigt &&
             (datumWiedervorlage == null || a.DatumWiedervorlage == null || a.DatumWiedervorlage <= datumWiedervorlage)) ||
            (zurInfo && a.Users.Any(u => u.BenutzerId == benutzerkuerzel && u.Ok != true &&
                                         (datumWiedervorlage == null || u.DatumWiederVorlage == null || u.DatumWiederVorlage <= datumWiedervorlage))));
    }

    /// <summary>Offene (nicht erledigte), erledigte oder alle Aktivitäten.</summary>
    public static IQueryable<WflowAktivitaeten> WhereFilterTyp(this IQueryable<WflowAktivitaeten> query, AktivitaetenverwaltungSucheStatusFiltertyp filterTyp) => filterTyp switch
    {
        AktivitaetenverwaltungSucheStatusFiltertyp.Offen => query.Where(a => a.Status != AktivitaetStatus.Erledigt),
        AktivitaetenverwaltungSucheStatusFiltertyp.Erledigt => query.Where(a => a.Status == AktivitaetStatus.Erledigt),
        _ => query
    };
}
