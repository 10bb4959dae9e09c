/*
 * Extension methods on the Elasticsearch client for indices named by generation, such as "name_N".
 * GetIndexNamesAsync lists the indices matching a pattern, newest generation first; the latest and
 * obsolete helpers take the head of that list or skip a retained prefix of it. The alias lookup
 * and per-index statistics tell which generation is live. A failed list or stats request throws
 * with the client's original exception attached, while a failed alias lookup returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elastic.Clients.Elasticsearch;
using Alvedor.ElasticSearch.Library.Helper;
using Alvedor.ElasticSearch.Library.Model.Dto;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Extensions;

internal static class ElasticClientExtensions
{
    /// <summary>Liefert den Index mit der höchsten Generationsnummer zum Muster, oder null.</summary>
    internal static async Task<string> GetLatestIndexByPatternAsync(this ElasticsearchClient client, string pattern) =>
        (await GetIndexNamesAsync(client, pattern).ConfigureAwait(false)).FirstOrDefault();

    /// <summary>Liefert die Indizes zum Muster ohne die <paramref name="retainCount"/> neuesten Generationen.</summary>
    internal static async Task<IEnumerable<string>> GetObsoleteIndicesByPatternAsync(this ElasticsearchClient client, string pattern, int retainCount) =>
        (await GetIndexNamesAsync(client, pattern).ConfigureAwait(false)).Skip(retainCount);

    /// <summary>Liefert den Namen des Index, auf den der Alias zeigt, oder null wenn der Alias nicht existiert.</summary>
    internal static async Task<string> GetIndexNameForAliasAsync(this ElasticsearchClient client, Index alias)
    {
        // The alias enum name is lower-cased because Elasticsearch index and alias names must be
        // lower case.
        var response = await client.Indices.GetAliasAsync(new Elastic.Clients.Elasticsearch.IndexManagement.GetAliasRequest(Names.Parse(alias.ToString().ToLower())))
            .ConfigureAwait(false);
        // The response is keyed by the indices the alias points to. If there are several, only the
        // first key is returned; a missing alias gives an invalid response and so null.
        return response.IsValidResponse ? response.Aliases?.Keys.FirstOrDefault()?.ToString() : null;
    }

    /// <summary>Liefert Dokumentanzahl, Zustand und Größe der Indizes zum Muster, neueste Generation zuerst.</summary>
    internal static async Task<IEnumerable<DtoIndex>> GetIndexStatsByPatternAsync(this ElasticsearchClient client, string pattern, string currentAliasTarget)
    {
        var response = await client.Indices.StatsAsync(Indices.Parse(pattern)).ConfigureAwait(false);
        if (!response.IsValidResponse)
            throw new Exception($"Die Indizes zu '{pattern}' konnten nicht ermittelt werden.", response.ApiCallDetails.OriginalException);

        // Count uses primary shards only, and missing statistics give 0. Health is parsed
        // case-insensitively, and unrecognised text becomes Unknown. Size is the byte count with
        // "b" appended, or just "b" when no size is reported.
        return response.Indices
            .Select(i => new DtoIndex
            {
                Name = i.Key,
                Count = i.Value.Primaries?.Docs?.Count ?? 0,
                AliasTarget = string.Equals(i.Key, currentAliasTarget, StringComparison.CurrentCultureIgnoreCase),
                Health = Enum.TryParse<IndexHealth>(i.Value.Health?.ToString(), true, out var health) ? health : IndexHealth.Unknown,
                Size = $"{i.Value.Total?.Store?.SizeInBytes}b"
            })
            .OrderByDescending(i => IndexHelper.GetNummer(i.Name))
            .ToList();
    }

    private static async Task<IEnumerable<string>> GetIndexNamesAsync(ElasticsearchClient client, string pattern)
    {
        var response = await client.Indices.GetAsync(new Elastic.Clients.Elasticsearch.IndexManagement.GetIndexRequest(pattern)).ConfigureAwait(false);
        if (!response.IsValidResponse)
            throw new Exception($"Die Indizes zu '{pattern}' konnten nicht ermittelt werden.", response.ApiCallDetails.OriginalException);

        // Sorting is numeric on the generation suffix, so [x_2, x_12, x_5] becomes [x_12, x_5,
        // x_2], and names without a suffix count as 0 and come last.
        // GetObsoleteIndicesByPatternAsync with retainCount 2 then yields [x_2].
        return response.Indices.Keys.Select(k => k.ToString()).OrderByDescending(IndexHelper.GetNummer).ToList();
    }
}
