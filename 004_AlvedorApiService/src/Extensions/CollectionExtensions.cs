namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Hilfen für Auflistungen: Aufteilen in Pakete, Lookups für die Setup-Daten der Clients.
/// </summary>
public static class CollectionExtensions
{
    /// <summary>Teilt die Folge in Pakete von höchstens <paramref name="batchSize"/> Elementen.</summary>
    public static IEnumerable<List<T>> Batch<T>(this IEnumerable<T> source, int batchSize)
    {
        // A size of 0 or less is rejected at once, before anything is enumerated.
        if (batchSize <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(batchSize));
        }

        // Example: 5 items with batchSize 2 give lists of 2, 2 and 1. An empty source gives no
        // batches.
        return source.Chunk(batchSize).Select(paket => paket.ToList());
    }

    /// <summary>Lookup eines Enums (Wert → Bezeichnung) mit dem Zahlenwert als Schlüssel, wie die Clients ihn erhalten.</summary>
    public static IDictionary<int, string> AsSetupLookup<TEnum>(this IEnumerable<KeyValuePair<TEnum, string>> lookup)
        where TEnum : struct, Enum
        => lookup.ToDictionary(e => Convert.ToInt32(e.Key), e => e.Value);

    /// <summary>VB-Farbwert (R + G*256 + B*65536) als RGB-Array; ohne Farbe null.</summary>
    public static int[] ConvertColorCode(this int? farbe)
        => farbe is int f ? [f & 0xFF, (f >> 8) & 0xFF, (f >> 16) & 0xFF] : null;
}
