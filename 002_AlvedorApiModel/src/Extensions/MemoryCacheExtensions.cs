using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Model.Extensions;

public static class MemoryCacheExtensions
{
    /// <summary>
    /// Liefert den Wert zu <paramref name="key"/> aus dem Cache; fehlt er (oder ist er nach <paramref name="refresh"/> abgelaufen),
    /// wird er mit <paramref name="factory"/> neu geladen und wieder abgelegt.
    /// </summary>
    public static async Task<T> CreateAutoRefreshAsync<T>(this IMemoryCache memoryCache, ILogger logger, object key, Func<Task<T>> factory, TimeSpan refresh)
    {
        if (memoryCache.TryGetValue(key, out T value))
        {
            return value;
        }

        logger.LogTrace("Cache-Eintrag {key} wird neu geladen.", key);
        // If the factory throws, nothing is cached and the exception propagates.
        value = await factory();
        // Expiry is absolute from now, not sliding. Misses at the same time each run the factory,
        // and the last Set wins.
        memoryCache.Set(key, value, refresh);
        return value;
    }
}
