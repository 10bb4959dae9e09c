using Alvedor.Api.Model.Entities.Wartungswesen;

namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Auswertungen über die Wartungsintervalle einer Anlage.
/// </summary>
internal static class WartungIntervalleExtensions
{
    /// <summary>
    /// Nächste fällige Wartung der Anlage: das früheste Fälligkeitsdatum ihrer Intervalle (null, wenn keines eines hat).
    /// </summary>
    public static DateTime? GetNaechsteWartungAmSortiertNachHersteller(this IEnumerable<WartungIntervalle> intervalle)
        => intervalle.Where(i => i.NaechsteWartungFaelligAm != null).Min(i => i.NaechsteWartungFaelligAm);
}
