using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Values.Bestelldaten;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

/// <summary>
/// Relies on the order of BestellFortschritt: every stage before Abgeschlossen is shown.
/// </summary>
internal static class BestellungQueryableExtensions
{
    /// <summary>Bestellungen, die die Lieferschein-App zeigt: noch nicht abgeschlossen und nicht storniert.</summary>
    public static IQueryable<T> WhereFortschrittAnzeigeLieferscheinapp<T>(this IQueryable<T> query) where T : Bestellung
        => query.Where(b => b.BestellFortschritt < BestellFortschritt.Abgeschlossen);
}
