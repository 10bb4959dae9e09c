// Stands in for Elasticsearch's cluster state and shards: indices with their aliases, settings and documents, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Alvedor.Stubs.ElasticSearchServer;

/// <summary>Indizes, Aliase, Einstellungen und Dokumente des Elasticsearch-Ersatzes; jede Antwort in der Form von Elasticsearch.</summary>
internal sealed class IndexStore
{
    private readonly object _lock = new();
    private readonly SortedDictionary<string, StoredIndex> _indices = new(StringComparer.Ordinal);

    internal JsonNode CreateIndex(string name)
    {
        lock (_lock)
        {
            // Only upper-case letters and a leading underscore are refused here, while
            // Elasticsearch also refuses characters such as spaces, commas, '*' or '#' and a
            // leading '-' or '+'.
            if (name != name.ToLowerInvariant() || name.StartsWith('_'))
                throw new EsException(400, "invalid_index_name_exception", $"Invalid index name [{name}]");
            if (_indices.ContainsKey(name) || _indices.Values.Any(i => i.Aliases.Contains(name)))
                throw new EsException(400, "resource_already_exists_exception", $"index [{name}] already exists");
            _indices[name] = new StoredIndex(name);
            return new JsonObject { ["acknowledged"] = true, ["shards_acknowledged"] = true, ["index"] = name };
        }
    }

    internal JsonNode GetIndices(string expression)
    {
        lock (_lock)
        {
            // Mappings always come back empty because this stub keeps none, unlike Elasticsearch,
            // which returns each index's mapping.
            return ByName(Resolve(expression), i => new JsonObject
            {
                ["aliases"] = new JsonObject(i.Aliases.Select(a => KeyValuePair.Create(a, (JsonNode)new JsonObject()))),
                ["mappings"] = new JsonObject(),
                ["settings"] = new JsonObject { ["index"] = i.Settings.DeepClone() }
            });
        }
    }

    internal JsonNode DeleteIndices(string expression)
    {
        lock (_lock)
        {
            // Wildcards and _all delete every matching index here, while Elasticsearch refuses
            // them by default.
            foreach (var index in Resolve(expression))
                _indices.Remove(index.Name);
            return Acknowledged();
        }
    }

    internal JsonNode GetAlias(string name)
    {
        lock (_lock)
        {
            var indices = _indices.Values.Where(i => i.Aliases.Contains(name)).ToList();
            if (indices.Count == 0)
                throw new EsException(404, "aliases_not_found_exception", $"alias [{name}] missing");
            return ByName(indices, _ => new JsonObject { ["aliases"] = new JsonObject { [name] = new JsonObject() } });
        }
    }

    internal JsonNode PutAlias(string expression, string name)
    {
        lock (_lock)
        {
            if (_indices.ContainsKey(name))
                throw new EsException(400, "invalid_alias_name_exception", $"Invalid alias name [{name}]: an index exists with the same name as the alias");
            foreach (var index in Resolve(expression))
                index.Aliases.Add(name);
            return Acknowledged();
        }
    }

    internal JsonNode DeleteAlias(string expression, string name)
    {
        lock (_lock)
        {
            if (!Resolve(expression).Aggregate(false, (removed, i) => i.Aliases.Remove(name) | removed))
                throw new EsException(404, "aliases_not_found_exception", $"aliases [{name}] missing");
            return Acknowledged();
        }
    }

    /// <summary>Führt die Aktionen von POST /_aliases der Reihe nach aus, alle oder keine.</summary>
    internal JsonNode UpdateAliases(JsonObject body)
    {
        lock (_lock)
        {
            var before = _indices.Values.ToDictionary(i => i, i => i.Aliases.ToList());
            try
            {
                foreach (var action in body?["actions"]?.AsArray() ?? [])
                {
                    var (type, target) = action.AsObject().Single();
                    string index = target?["index"]?.ToString(), alias = target?["alias"]?.ToString();
                    _ = type switch
                    {
                        "add" => PutAlias(index, alias),
                        "remove" => DeleteAlias(index, alias),
                        _ => throw new EsException(400, "illegal_argument_exception", $"Unsupported action [{type}]")
                    };
                }
            }
            catch
            {
                foreach (var (index, aliases) in before)
                {
                    index.Aliases.Clear();
                    index.Aliases.UnionWith(aliases);
                }

                throw;
            }

            return Acknowledged();
        }
    }

    /// <summary>Legt ein Dokument ab; über einen Alias im einzigen Index dahinter, unter einem unbekannten Namen in einem neuen Index.</summary>
    internal JsonNode IndexDocument(string target, string id, JsonObject document)
    {
        lock (_lock)
        {
            if (!_indices.TryGetValue(target, out var index))
            {
                var aliased = _indices.Values.Where(i => i.Aliases.Contains(target)).ToList();
                if (aliased.Count > 1)
                    throw new EsException(400, "illegal_argument_exception", $"no write index is defined for alias [{target}]");
                if (aliased.Count == 0)
                    CreateIndex(target); // Wie Elasticsearch: ein unbekannter Name legt den Index an.
                index = aliased.FirstOrDefault() ?? _indices[target];
            }

            bool created = !index.Documents.ContainsKey(id);
            index.Documents[id] = document ?? new JsonObject();
            index.Versions[id] = index.Versions.GetValueOrDefault(id) + 1;
            return new JsonObject
            {
                ["_index"] = index.Name, ["_id"] = id, ["_version"] = index.Versions[id], ["result"] = created ? "created" : "updated",
                ["_shards"] = Shards(), ["_seq_no"] = index.Versions.Values.Sum() - 1, ["_primary_term"] = 1
            };
        }
    }

    internal JsonNode Refresh(string expression)
    {
        lock (_lock)
        {
            // Abgelegte Dokumente sind hier sofort suchbar; ein Refresh prüft nur den Index.
            Resolve(expression);
            return new JsonObject { ["_shards"] = Shards() };
        }
    }

    internal JsonNode GetSettings(string expression)
    {
        lock (_lock)
        {
            return ByName(Resolve(expression), i => new JsonObject { ["settings"] = new JsonObject { ["index"] = i.Settings.DeepClone() } });
        }
    }

    internal JsonNode PutSettings(string expression, JsonObject body)
    {
        lock (_lock)
        {
            var settings = body?["index"] as JsonObject ?? body ?? new JsonObject();
            foreach (var index in Resolve(expression))
            {
                foreach (var (key, value) in settings)
                    index.Settings[key.StartsWith("index.") ? key["index.".Length..] : key] = value?.ToString();
            }

            return Acknowledged();
        }
    }

    internal JsonNode Stats(string expression)
    {
        lock (_lock)
        {
            var indices = Resolve(expression);
            JsonObject Figures(IEnumerable<StoredIndex> of) => new()
            {
                ["docs"] = new JsonObject { ["count"] = of.Sum(i => i.Documents.Count), ["deleted"] = 0 },
                ["store"] = new JsonObject { ["size_in_bytes"] = of.Sum(i => i.Documents.Values.Sum(d => (long)d.ToJsonString().Length)), ["reserved_in_bytes"] = 0 }
            };
            return new JsonObject
            {
                ["_shards"] = Shards(),
                ["_all"] = new JsonObject { ["primaries"] = Figures(indices), ["total"] = Figures(indices) },
                ["indices"] = ByName(indices, i => new JsonObject
                {
                    ["uuid"] = i.Settings["uuid"]?.ToString(), ["health"] = "green", ["status"] = "open",
                    ["primaries"] = Figures([i]), ["total"] = Figures([i])
                })
            };
        }
    }

    internal JsonNode Search(string expression, JsonObject body)
    {
        lock (_lock)
        {
            var indices = Resolve(expression);
            var hits = Matches(indices, body).ToList();
            IOrderedEnumerable<Hit> sorted = null;
            foreach (var (field, descending) in SortFields(body?["sort"]).DefaultIfEmpty(("_score", true)))
            {
                if (field != "_score" && !indices.Any(i => i.Documents.Values.Any(d => d.ContainsKey(field))))
                    throw new EsException(400, "query_shard_exception", $"No mapping found for [{field}] in order to sort on");
                // Fields sort by their text, so numbers compare as text ("10" before "9"), unlike
                // Elasticsearch, which sorts numeric fields by value.
                Func<Hit, IComparable> key = field == "_score" ? h => h.Score : h => h.Source[field]?.ToString();
                sorted = sorted == null
                    ? descending ? hits.OrderByDescending(key) : hits.OrderBy(key)
                    : descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key);
            }

            // There is no limit on from plus size here; Elasticsearch refuses pages beyond its
            // result window, which is 10000 by default.
            int from = body?["from"]?.GetValue<int>() ?? 0, size = body?["size"]?.GetValue<int>() ?? 10;
            var page = sorted.Skip(from).Take(size).Select(h =>
            {
                var hit = new JsonObject { ["_index"] = h.Index.Name, ["_id"] = h.Id, ["_score"] = h.Score };
                if (body?["_source"]?.GetValueKind() != JsonValueKind.False)
                    hit["_source"] = FilterSource(h.Source, body?["_source"]);
                return (JsonNode)hit;
            });
            // The total is always exact with relation eq, while Elasticsearch stops counting at
            // 10000 by default and then reports gte.
            return new JsonObject
            {
                ["took"] = 1, ["timed_out"] = false, ["_shards"] = Shards(),
                ["hits"] = new JsonObject
                {
                    ["total"] = new JsonObject { ["value"] = hits.Count, ["relation"] = "eq" },
                    ["max_score"] = hits.Count == 0 ? null : hits.Max(h => h.Score),
                    ["hits"] = new JsonArray(page.ToArray())
                }
            };
        }
    }

    internal JsonNode Count(string expression, JsonObject body)
    {
        lock (_lock)
        {
            return new JsonObject { ["count"] = Matches(Resolve(expression), body).Count(), ["_shards"] = Shards() };
        }
    }

    private static IEnumerable<Hit> Matches(IEnumerable<StoredIndex> indices, JsonObject body) =>
        from index in indices
        from document in index.Documents
        let score = body?["query"] is JsonNode query ? QueryMatcher.Score(query, document.Value) : 1
        where score != null
        select new Hit(index, document.Key, document.Value, score.Value);

    private static IEnumerable<(string Field, bool Descending)> SortFields(JsonNode sort) =>
        (sort is JsonArray all ? all.AsEnumerable() : sort == null ? [] : [sort]).SelectMany(s => s switch
        {
            JsonObject fields => fields.Select(f => (f.Key, ((f.Value as JsonObject)?["order"] ?? f.Value)?.ToString() == "desc")),
            _ => [(s.ToString(), s.ToString() == "_score")]
        });

    private static JsonObject FilterSource(JsonObject source, JsonNode filter)
    {
        JsonNode includes = filter is JsonObject f ? f["includes"] : filter is JsonArray || filter?.GetValueKind() == JsonValueKind.String ? filter : null;
        JsonNode excludes = (filter as JsonObject)?["excludes"];
        var result = new JsonObject();
        foreach (var (key, value) in source)
        {
            if ((includes == null || QueryMatcher.AnyPattern(includes, key)) && (excludes == null || !QueryMatcher.AnyPattern(excludes, key)))
                result[key] = value?.DeepClone();
        }

        return result;
    }

    /// <summary>Löst Indexnamen, Aliase, Muster mit '*' und Listen mit ',' in Indizes auf; ein unbekannter Name ohne '*' gibt 404.</summary>
    private List<StoredIndex> Resolve(string expression)
    {
        var result = new List<StoredIndex>();
        foreach (var part in expression.Split(','))
        {
            var pattern = QueryMatcher.Pattern(part == "_all" ? "*" : part, false);
            var found = _indices.Values.Where(i => pattern.IsMatch(i.Name) || i.Aliases.Any(pattern.IsMatch)).ToList();
            if (found.Count == 0 && !part.Contains('*') && part != "_all")
                throw new EsException(404, "index_not_found_exception", $"no such index [{part}]");
            result.AddRange(found);
        }

        return result.Distinct().ToList();
    }

    private static JsonObject ByName(IEnumerable<StoredIndex> indices, Func<StoredIndex, JsonNode> value) =>
        new(indices.Select(i => KeyValuePair.Create(i.Name, value(i))));

    private static JsonObject Acknowledged() => new() { ["acknowledged"] = true };

    private static JsonObject Shards() => new() { ["total"] = 1, ["successful"] = 1, ["skipped"] = 0, ["failed"] = 0 };

    private sealed record Hit(StoredIndex Index, string Id, JsonObject Source, double Score);

    private sealed class StoredIndex(string name)
    {
        public string Name { get; } = name;

        public HashSet<string> Aliases { get; } = new();

        public Dictionary<string, JsonObject> Documents { get; } = new();

        public Dictionary<string, long> Versions { get; } = new();

        // Elasticsearch gibt Einstellungen als Zeichenketten zurück, das Erstelldatum in Millisekunden seit 1970.
        public JsonObject Settings { get; } = new()
        {
            ["creation_date"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(),
            ["number_of_shards"] = "1",
            ["number_of_replicas"] = "0",
            ["refresh_interval"] = "1s",
            ["uuid"] = Guid.NewGuid().ToString("N"),
            ["provided_name"] = name,
            ["version"] = new JsonObject { ["created"] = "9000000" }
        };
    }
}
