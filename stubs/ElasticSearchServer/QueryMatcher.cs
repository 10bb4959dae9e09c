// Stands in for Elasticsearch's query evaluation and text analysis, for the query kinds 010's Query*Services build
// (bool, function_score, match, multi_match, combined_fields, terms, exists, wildcard, range): text is split into lower-case words,
// a subfield (".keyword", ".forward_gram", …) reads its field, and a field that the index template would fill by copy_to
// ("nummern_all", "keyword_upper_dokumenttyp", …; the template is not in the repo) reads the document's own fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Alvedor.Stubs.ElasticSearchServer;

/// <summary>Prüft, ob ein Dokument eine Elasticsearch-Abfrage erfüllt, und liefert dann einen Score (sonst null).</summary>
internal static class QueryMatcher
{
    // Verwaltungsfelder, die kein copy_to-Sammelfeld ("…_all") enthält.
    private static readonly string[] Verwaltungsfelder = ["mandanten", "type", "@timestamp", "@version", "editdate"];

    /// <summary>
    /// Scores here are counts of matched words, or 1 per matching clause, not BM25 relevance as in
    /// Elasticsearch. For function_score only the inner query counts here, whereas Elasticsearch by
    /// default multiplies it by the function results.
    /// </summary>
    internal static double? Score(JsonNode query, JsonObject document)
    {
        var (kind, body) = Single(query);
        return kind switch
        {
            "bool" => Bool(body.AsObject(), document),
            // Die Funktionen (Zeitverfall) gewichten nur, sie filtern nicht.
            "function_score" => body["query"] is JsonNode inner ? Score(inner, document) : 1,
            "match" => Match(body, document),
            "multi_match" => MultiMatch(body.AsObject(), document, body["type"]?.ToString() ?? "best_fields"),
            "combined_fields" => MultiMatch(body.AsObject(), document, "cross_fields"),
            "terms" => Terms(body.AsObject(), document),
            "exists" => Values(document, body["field"].ToString()).Any() ? 1 : null,
            "wildcard" => Wildcard(body, document),
            "range" => Range(body, document),
            _ => throw new EsException(400, "parsing_exception", $"unknown query [{kind}]")
        };
    }

    internal static Regex Pattern(string wildcard, bool ignoreCase) =>
        new("^" + Regex.Escape(wildcard).Replace("\\*", ".*").Replace("\\?", ".") + "$", ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);

    internal static bool AnyPattern(JsonNode patterns, string name) =>
        Clauses(patterns).Any(p => Pattern(p.ToString(), false).IsMatch(name));

    private static double? Bool(JsonObject body, JsonObject document)
    {
        double score = 0;
        foreach (var clause in Clauses(body["must"]))
        {
            if (Score(clause, document) is not double s)
                return null;
            score += s;
        }

        if (Clauses(body["filter"]).Any(c => Score(c, document) == null) || Clauses(body["must_not"]).Any(c => Score(c, document) != null))
            return null;

        var shoulds = Clauses(body["should"]).Select(c => Score(c, document)).Where(s => s != null).ToList();
        // A percentage such as "75%" or a negative count, both allowed by Elasticsearch for
        // minimum_should_match, makes int.Parse throw here.
        int required = body["minimum_should_match"] is JsonNode minimum ? int.Parse(minimum.ToString(), CultureInfo.InvariantCulture)
            : Clauses(body["must"]).Any() || Clauses(body["filter"]).Any() || !Clauses(body["should"]).Any() ? 0 : 1;
        return shoulds.Count < required ? null : score + shoulds.Sum(s => s.Value);
    }

    private static double? Match(JsonNode body, JsonObject document)
    {
        var (field, spec) = Single(body);
        string query = (spec is JsonObject o ? o["query"] : spec)?.ToString();
        return field.EndsWith(".keyword")
            ? Values(document, field).Contains(query) ? 1 : null
            : TextScore(Words(query), Values(document, field), IsAnd(spec as JsonObject));
    }

    private static double? MultiMatch(JsonObject body, JsonObject document, string type)
    {
        var words = Words(body["query"]?.ToString());
        if (words.Count == 0)
            return body["zero_terms_query"]?.ToString() == "all" ? 0 : null;

        var fields = Clauses(body["fields"]).Select(f => f.ToString()).DefaultIfEmpty("*").Select(f => Values(document, f).ToList()).ToList();
        bool and = IsAnd(body);
        // Unlike Elasticsearch, phrase_prefix here needs the last word complete rather than as a
        // prefix. best_fields sums the field scores, where Elasticsearch takes the best field's
        // score.
        return type switch
        {
            "phrase" or "phrase_prefix" => fields.SelectMany(v => v).Any(v => ContainsPhrase(Words(v), words)) ? words.Count : null,
            "cross_fields" => TextScore(words, fields.SelectMany(v => v), and),
            // best_fields, most_fields: die Wörter müssen (bei "and" alle) in einem Feld stehen.
            _ => fields.Select(v => TextScore(words, v, and)).Sum() is > 0 and var sum ? sum : null
        };
    }

    private static double? Terms(JsonObject body, JsonObject document)
    {
        var (field, list) = body.First(p => p.Value is JsonArray);
        var wanted = list.AsArray().Select(v => v?.ToString()).ToList();
        bool keyword = field.EndsWith(".keyword");
        return Values(document, field).Any(v => wanted.Any(w => keyword ? v == w
            : string.Equals(v, w, StringComparison.OrdinalIgnoreCase) || Words(v).Contains(w?.ToLowerInvariant()))) ? 1 : null;
    }

    private static double? Wildcard(JsonNode body, JsonObject document)
    {
        var (field, spec) = Single(body);
        var options = spec as JsonObject;
        var pattern = Pattern((options?["value"] ?? options?["wildcard"] ?? spec).ToString(), options?["case_insensitive"]?.GetValue<bool>() == true);
        return Values(document, field).Any(v => pattern.IsMatch(v) || (!field.EndsWith(".keyword") && Words(v).Any(pattern.IsMatch))) ? 1 : null;
    }

    private static double? Range(JsonNode body, JsonObject document)
    {
        var (field, spec) = Single(body);
        var bounds = spec.AsObject().Where(b => b.Key is "gt" or "gte" or "lt" or "lte").ToList();
        return Values(document, field).Any(v => bounds.All(b => Compare(v, b.Value.ToString()) is var c && b.Key switch
        {
            "gt" => c > 0,
            "gte" => c >= 0,
            "lt" => c < 0,
            _ => c <= 0
        })) ? 1 : null;
    }

    private static int Compare(string value, string bound) =>
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
        && double.TryParse(bound, NumberStyles.Float, CultureInfo.InvariantCulture, out var limit)
            ? number.CompareTo(limit)
            : DateTimeOffset.Parse(value, CultureInfo.InvariantCulture).CompareTo(DateMath(bound));

    /// <summary>Datumsausdrücke wie "now", "now-10m" oder ein Datum.</summary>
    private static DateTimeOffset DateMath(string expression)
    {
        // Rounding such as "now/d" or "now-1d/d" and anchored "||" expressions, which
        // Elasticsearch date math accepts, don't match here and fall through to
        // DateTimeOffset.Parse, which throws.
        var math = Regex.Match(expression, @"^now(?:([+-])(\d+)([smhdwMy]))?$");
        if (!math.Success)
            return DateTimeOffset.Parse(expression, CultureInfo.InvariantCulture);

        int amount = math.Groups[2].Success ? int.Parse(math.Groups[2].Value) * (math.Groups[1].Value == "-" ? -1 : 1) : 0;
        var now = DateTimeOffset.Now;
        return math.Groups[3].Value switch
        {
            "s" => now.AddSeconds(amount),
            "m" => now.AddMinutes(amount),
            "h" => now.AddHours(amount),
            "d" => now.AddDays(amount),
            "w" => now.AddDays(7 * amount),
            "M" => now.AddMonths(amount),
            "y" => now.AddYears(amount),
            _ => now
        };
    }

    private static double? TextScore(List<string> words, IEnumerable<string> values, bool and)
    {
        if (words.Count == 0)
            return null;

        var found = values.SelectMany(Words).ToHashSet();
        int hits = words.Count(found.Contains);
        return hits == 0 || (and && hits < words.Count) ? null : hits;
    }

    private static bool ContainsPhrase(List<string> text, List<string> phrase) =>
        Enumerable.Range(0, Math.Max(0, text.Count - phrase.Count + 1)).Any(i => text.Skip(i).Take(phrase.Count).SequenceEqual(phrase));

    /// <summary>Die Werte eines Feldes (Muster mit '*' und "^Gewicht" erlaubt) als Zeichenketten.</summary>
    private static IEnumerable<string> Values(JsonObject document, string field)
    {
        string name = field.Split('^')[0];
        if (!document.ContainsKey(name) && name.IndexOf('.') > 0)
            name = name[..name.IndexOf('.')];

        var pattern = Pattern(name, true);
        var keys = document.Select(p => p.Key).Where(k => pattern.IsMatch(k)).ToList();
        if (keys.Count == 0)
        {
            keys = name.Contains("_all")
                ? document.Select(p => p.Key).Except(Verwaltungsfelder).ToList()
                : document.Select(p => p.Key).Where(k => name.EndsWith("_" + k, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        return keys.SelectMany(k => Flatten(document[k]));
    }

    private static IEnumerable<string> Flatten(JsonNode node) => node switch
    {
        null => [],
        JsonArray array => array.SelectMany(Flatten),
        JsonObject => [],
        _ => [node.ToString()]
    };

    private static List<string> Words(string text) =>
        Regex.Matches(text ?? string.Empty, @"[\p{L}\p{N}]+").Select(m => m.Value.ToLowerInvariant()).ToList();

    private static bool IsAnd(JsonObject options) => string.Equals(options?["operator"]?.ToString(), "and", StringComparison.OrdinalIgnoreCase);

    private static IEnumerable<JsonNode> Clauses(JsonNode node) => node switch
    {
        null => [],
        JsonArray array => array.AsEnumerable(),
        _ => [node]
    };

    private static (string Key, JsonNode Value) Single(JsonNode node)
    {
        var property = node.AsObject().Single();
        return (property.Key, property.Value);
    }
}
