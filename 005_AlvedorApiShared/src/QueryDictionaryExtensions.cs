/*
 * Reads the 'mandant' query parameter and returns its first value in lower case, or null if it is
 * absent.
 */
using Microsoft.AspNetCore.Http;
using System.Linq;

namespace Alvedor.Api.Shared;

public static class QueryDictionaryExtensions
{
    public static string? GetFirmenKuerzel(this IQueryCollection queryCollection)
    {
        if (!queryCollection.TryGetValue("mandant", out var firma))
        {
            return null;
        }

        return firma.First()!.ToLower();
    }
}
