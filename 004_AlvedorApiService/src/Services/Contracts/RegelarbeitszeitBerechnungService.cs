/*
 * Declares a decimal Arbeitszeit calculation from optional von/bis times and a feiertag range.
 */
namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IRegelarbeitszeitBerechnungService
    {
        decimal CalculateArbeitszeit(TimeSpan? von, TimeSpan? bis, TimeSpan feiertagVon, TimeSpan feiertagBis);
    }
}
