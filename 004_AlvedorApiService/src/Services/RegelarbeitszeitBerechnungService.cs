using Alvedor.Api.Service.Services.Contracts;

namespace Alvedor.Api.Service.Services;

/// <summary>
/// Rechnet die Sollstunden eines Arbeitszeitblocks an einem Tag mit stundenweisem Feiertag.
/// </summary>
internal class RegelarbeitszeitBerechnungService : IRegelarbeitszeitBerechnungService
{
    /// <summary>
    /// Stunden des Blocks <paramref name="von"/>–<paramref name="bis"/> ohne die Zeit, die in den Feiertag
    /// (<paramref name="feiertagVon"/>–<paramref name="feiertagBis"/>) fällt; ohne Block 0.
    /// </summary>
    public decimal CalculateArbeitszeit(TimeSpan? von, TimeSpan? bis, TimeSpan feiertagVon, TimeSpan feiertagBis)
    {
        // A missing start or end, or an end not after the start, means an empty block, which adds
        // 0 hours to the day.
        if (von == null || bis == null || bis <= von)
        {
            return 0;
        }

        var ueberschneidungVon = von.Value > feiertagVon ? von.Value : feiertagVon;
        var ueberschneidungBis = bis.Value < feiertagBis ? bis.Value : feiertagBis;
        // Only the part of the block inside the holiday is removed: block 08:00–12:00 with holiday
        // 10:00–14:00 gives 2 h overlap, so 2 h remain.
        var feiertag = ueberschneidungBis > ueberschneidungVon ? ueberschneidungBis - ueberschneidungVon : TimeSpan.Zero;

        return (decimal)(bis.Value - von.Value - feiertag).TotalHours;
    }
}
