/*
 * Narrows an article query to a from–to range, with the compared field picked by the reference
 * kind. Cost types are compared as numbers. Catalog page, discount group and, by default, article
 * number use string comparison against both bounds.
 */
using Alvedor.Api.Model.Values.Artikel;
using Alvedor.Api.Models.Artikel.Entities;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

/// <summary>
/// Artikel eines Verzeichniseintrags "von|bis": je nach Bezugsart nach Artikelnummer, Kostenart, Katalogseite oder Rabattgruppe.
/// </summary>
internal static class ArtikelVerzeichnisExtensions
{
    public static IQueryable<ArtSatzA> WhereVezeichnisVonBis(this IQueryable<ArtSatzA> query, string von, string bis, Bezugart bezugart)
    {
        switch (bezugart)
        {
            case Bezugart.Kostenarten:
                // A bound that does not parse leaves that side open. For example, von "" and bis
                // "400" become float.MinValue to 400, so every cost type up to 400 matches.
                var kostenartVon = float.TryParse(von, out var kv) ? kv : float.MinValue;
                var kostenartBis = float.TryParse(bis, out var kb) ? kb : float.MaxValue;
                return query.Where(a => a.ArtSatzB.Kostenart >= kostenartVon && a.ArtSatzB.Kostenart <= kostenartBis);
            case Bezugart.Katalogseiten:
                return query.Where(a => string.Compare(a.Katalogseite, von) >= 0 && string.Compare(a.Katalogseite, bis) <= 0);
            case Bezugart.Rabattgruppen:
                return query.Where(a => string.Compare(a.ArtSatzB.Rabattgruppe, von) >= 0 && string.Compare(a.ArtSatzB.Rabattgruppe, bis) <= 0);
            // Any other reference kind, including values not listed here, filters by article
            // number.
            default:
                return query.Where(a => string.Compare(a.Artikelnummer, von) >= 0 && string.Compare(a.Artikelnummer, bis) <= 0);
        }
    }
}
