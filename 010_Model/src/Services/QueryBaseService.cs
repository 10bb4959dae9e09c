using Elastic.Clients.Elasticsearch;
using Elastic.Clients.Elasticsearch.QueryDsl;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;
using Alvedor.ElasticSearch.Library.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Alvedor.ElasticSearch.Library.Services
{
    /// <summary>
    /// Basisklasse für KBE/KBA/GESETZE - Queries
    /// </summary>
    internal abstract class QueryBaseService : IQueryService
    {
        // Min-Match
        /// <summary>
        /// MinimumShouldMatch, bei einfache Abfrage, nur eine Suchbegriff-Query
        /// </summary>
        protected const int MinimumShouldMatchSingleQuery = 1;     // "one-of-them"
        /// <summary>
        /// MinimumShouldMatch, bei kombinierter Abfrage (mit Filter, Mandant, Einschränkung...)
        /// </summary>
        protected const int MinimumShouldMatchCombinedQuery = 0;   // "none-of-them"
        /// <summary>
        /// MinimumShouldMatch bei Bool-Query mit Filter allerdings ohne Musts
        /// </summary>
        protected const int MinimumShouldMatchBoolFilterQuery = 1; // "one-of-them"
        /// <summary>
        /// MinimumShouldMatch bei Filter-Only-Query
        /// </summary>
        protected const int MinimumShouldMatchFilterOnlyQuery = 0; // "none-of-them"
        // Time-Decay
        /// <summary>
        /// Wallet Skalierung, default: 1y
        /// </summary>
        protected const string TimeDecayScale = "365d";
        /// <summary>
        /// Wallet offeset, default: 45d aka Gnadenzeit
        /// </summary>
        protected const string TimeDecayOffset = "45d";
        /// <summary>
        /// Wallet gewichtung ach dem verfall, Default: 0.95
        /// </summary>
        // End Time-Decay
        protected const double TimeDecay = 0.95;
        /// <summary>
        /// Built-in Elasticsearch analyzer name, passed at query time for NumberFields.
        /// </summary>
        private const string AnalyzerStandard = "standard";
        /// <summary>
        /// Index field holding the tenants, compared with the uppercased mandant.
        /// </summary>
        private const string MandantenFeld = "mandanten";

        #region Abstrakte Methoden

        /// <summary>
        /// Liefert den Namen des Id-Feldes.
        /// </summary>
        protected abstract string DocumentIdFieldName { get; }

        /// <summary>
        /// Erzeugt die Suchanfrage.
        /// </summary>
        /// <typeparam name="TResult">Typ-Dokument</typeparam>
        /// <typeparam name="TFeld">Typ-Feld</typeparam>
        /// <typeparam name="TCondition">Typ-Bedingung für Suchanfrage</typeparam>
        /// <param name="queryDescriptor">Suchanfrage-Descriptor</param>
        /// <param name="searchParameter">Suchparameter</param>
        /// <param name="mandant">Mandant</param>
        public abstract void BuildSearchQuery<TResult, TFeld, TCondition>(QueryDescriptor<TResult> queryDescriptor, DtoSearchParameter<TResult, TFeld, TCondition> searchParameter, string mandant) where TResult : DtoDocument where TFeld : struct;

        #endregion

        #region Felder

        /// <summary>
        /// Name des Editdate-Feldes
        /// </summary>
        protected virtual string EditDateFieldName => "editdate";

        /// <summary>
        /// Name des Einschränkungs-Feldes.
        /// </summary>
        protected virtual string EinschraenkungName => string.Empty;

        /// <summary>
        /// Felder für combined_fields Abfragen (Pflicht)
        /// </summary>
        /// <remarks>
        /// Achtung: "combined_fields" darf nicht verwendet werden mit:
        /// - Feldern mit unterschiedlichen Such-Analyzern
        /// - numerischen Feldern
        /// - Feldern die unterschiedliche Boosting haben
        /// </remarks>
        protected virtual IEnumerable<string> CombinedFields => Array.Empty<string>();

        /// <summary>
        /// Felder, die vom "Standard-Analyzer" unterstützt werden. 
        /// Solche Felder können kein "MultiMatch-Best_Fields-Query" 
        /// verwenden, da sonst der least_match-score der Stopwörter-Query (should von "MinimumShouldMatchCombinedQuery!") zählt.
        /// </summary>
        protected virtual IEnumerable<string> NumberFields => Array.Empty<string>();

        /// <summary>
        /// Felder für best_field Abfragen. 
        /// </summary>
        /// <remarks>
        /// best_fields im Gegensatz zu combined_fields unterstützt von verschiedenen Such-Analyzern
        /// Felder:
        /// - Nicht verwendet, da dieser Score eine eigene Bedeutung bekam
        /// - Felder die bei einem "best_fields" Match zwar annehmbare aber schlechtere Ergenisse liefern, als die combined_fields (zB Entscheidungsart, Bundesland etc...)
        /// </remarks>
        protected virtual IEnumerable<string> BestFields => Array.Empty<string>();

        #endregion

        #region ToQuery (public virtual)

        /// <inheritdoc />
        public void BuildByIdQuery<TDocument>(QueryDescriptor<TDocument> queryDescriptor, Index index, string documentId, string? mandant) where TDocument : DtoDocument
        {
            // The id is matched by a match query in a must clause. On a keyword field such as
            // "schluessel.keyword" this compares the whole value.
            var musts = new[]
            {
                BuildLimitationQuery<TDocument>(DocumentIdFieldName, documentId)
            };

            // Stays empty when no mandant is given; the empty filter array then adds no
            // restriction.
            var filters = new List<Action<QueryDescriptor<TDocument>>>();

            TryAddMandant(mandant, filters);

            // The tenant sits in a filter, so it restricts hits without changing the score.
            queryDescriptor.Bool(b => b
                .Must(musts)
                .Filter(filters.ToArray())
            );
        }

        /// <inheritdoc />
        public void BuildByIdsQuery<TDocument>(QueryDescriptor<TDocument> queryDescriptor, Index index, IEnumerable<string> documentIds, string? mandant) where TDocument : DtoDocument
        {
            // The ids go into a terms query and are compared exactly, without analysis.
            var musts = new[]
            {
                BuildLimitationsQuery<TDocument>(DocumentIdFieldName, documentIds)
            };

            var filters = new List<Action<QueryDescriptor<TDocument>>>();

            TryAddMandant(mandant, filters);

            queryDescriptor.Bool(b => b
                .Must(musts)
                .Filter(filters.ToArray())
            );
        }

        /// <inheritdoc />
        public void BuildByConditionQuery<TDocument>(QueryDescriptor<TDocument> queryDescriptor, Index index, KeyValuePair<string, string?> condition, string? mandant) where TDocument : DtoDocument
        {
            // + NEU Mandant-Einschränkung aus Filtern nehmen und wieder in die Filter aufnehmen:
            //   -> Es müssen nun wieder alle Dokumente aus dem Terms-Aggregat von anderen Suchen enthalten sein 
            //      ansonsten stimmen die erstellten Terms-Aggregat nicht ("Lost of Doku") durch zusätzliche Filterung auf Range (von Zeitachse)
            
            // +/- Anpassung für AEAO-Suche
            // wichtig um das KBE-AEAO Terms-Aggregat-Document infolge des Abgleichs zu ermitteln,
            // allerdings darf die Einschränkung des Mandanten hier nicht verwendet werden:
            //   -> Terms-Aggregat enthalten dann nur noch Schlagworte aus KBE-AEAO, die in der KBE vorhanden
            // +-  Anpassung für Schlagwortübersicht:
            // AEAO braucht keine Manadanten-Einschränkung, Schlagworte müssen mandantenabhängig sein (darf nicht vom AEAO übernommen werden)

            var filters = new List<Action<QueryDescriptor<TDocument>>>();

            // + Mandanten-Einschränkung (aktuell nur für SV erforderlich)
            TryAddMandant(mandant, filters);

            // A null condition value selects documents that lack the field entirely; otherwise the
            // value is matched against it. The key is lowercased in both branches, so only
            // lowercase field names in the index are reached.
            if (condition.Value == null)
            {
                // With only must_not and filter, every tenant-matching document without the field
                // is returned, and the clause adds no relevance score.
                queryDescriptor.Bool(b => b
                    .MustNot(
                        BuildExistsQuery<TDocument>(condition.Key.ToLower())
                    // Wichtig: Zeile muss hierbleiben (mandanten-Einschränkung) => Siehe oben!
                    ).Filter(filters.ToArray())
                );
            }
            else
            {
                queryDescriptor.Bool(b => b
                    .Must(
                        BuildLimitationQuery<TDocument>(condition.Key.ToLower(), condition.Value)
                    // Wichtig: Zeile muss hierbleiben (mandanten-Einschränkung) => Siehe oben!
                    ).Filter(filters.ToArray())
                );
            }
        }

        #endregion

        #region ToQuery Teile

        /// <summary>
        /// Fügt gegenbenenfalls die Einschränkung in die Filter-Suchanfrage ein.
        /// </summary>
        /// <typeparam name="TResult">Typ-Dokument</typeparam>
        /// <typeparam name="TFeld">Typ-Feld</typeparam>
        /// <typeparam name="TCondition">Typ-Bedingung für Suchanfrage</typeparam>
        /// <param name="searchParameter">Suchparameter</param>
        /// <param name="filters">Filter</param>
        protected virtual void TryAddEinschraenkung<TResult, TFeld, TCondition>(DtoSearchParameter<TResult, TFeld, TCondition> searchParameter, ICollection<Action<QueryDescriptor<TResult>>> filters) where TResult : DtoDocument where TFeld : struct
        {
            // The condition object is turned into text via ToString(), so its type decides which
            // value is filtered on.
            if (searchParameter.Einschraenkung != null)
                filters.Add(BuildLimitationQuery<TResult>(EinschraenkungName, searchParameter.Einschraenkung.ToString()!));
        }

        /// <summary>
        /// Fügt den Mandanten in die Filter-Suchanfrage ein.
        /// </summary>
        /// <typeparam name="T">Typ-Document</typeparam>
        /// <param name="mandant">Mandant</param>
        /// <param name="filters">Filter</param>
        protected static void TryAddMandant<T>(string? mandant, ICollection<Action<QueryDescriptor<T>>> filters) where T : DtoDocument
        {
            // Tenant values are uppercased before matching. A null or empty mandant adds no
            // filter, leaving the query unrestricted by tenant.
            if (!string.IsNullOrEmpty(mandant))
                filters.Add(BuildLimitationQuery<T>(MandantenFeld, mandant.ToUpper()));
        }


        /// <summary>
        /// Returns true only when the whole input is one quoted span with optional surrounding
        /// whitespace. For example, '  "rote Schraube" ' gives the phrase "rote Schraube", while 'a
        /// "b"' gives false. Two quotes with nothing between succeed with an empty phrase.
        /// </summary>
        protected bool TryGetPhrase(string suchbegriff, out string phrase)
        {
            // From beginning of the string match any amount of whitespace. 
            // Then exactly one '"' delimiter. Then capture zero or more non-'"' chars.  Then another '"' delimiter. 
            // Then any amount of whitespace and then the end of the string. 
            // Captured group 1 contains the text between the quotes but not the quotes itself.

            var phraseRegex = new Regex("^\\s*\\\"([^\\\"]*)\\\"\\s*$");
            // Regex.Match throws ArgumentNullException for a null search text.
            var matches = phraseRegex.Match(suchbegriff);

            // On failure the out value is string.Empty, never null.
            phrase = matches.Success ? matches.Groups[1].Value : string.Empty;
            return matches.Success;
        }


        /// <summary>
        /// Fügt bei best.fields den combined-Score in die Abfrage
        /// ein, sollte immer als erste Abfrage stehen.
        /// </summary>
        /// <typeparam name="TResult">Type des Objekts</typeparam>
        /// <typeparam name="TFeld">Type des Felds</typeparam>
        /// <typeparam name="TCondition">Type der Condition ab? (Sortierung?)</typeparam>
        /// <param name="searchParameter">Suchparamter</param>
        /// <param name="musts">Bool-Abfrage-Teil</param>
        protected void AddCombinedFields<TResult, TFeld, TCondition>(DtoSearchParameter<TResult, TFeld, TCondition> searchParameter, ICollection<Action<QueryDescriptor<TResult>>> musts) where TResult : DtoDocument where TFeld : struct
        {
            // combined_fields uses operator And and zero_terms_query all. Every term must occur
            // across the fields, and a search text that analyzes to no terms, for example only
            // stopwords, matches every document instead of none.
            musts.Add(BuildCombinedFieldsQuery<TResult>(searchParameter.Suchbegriff, CombinedFields.ToArray()));
        }

        /// <summary>
        /// cross_fields with And treats the fields as one, so every term must occur in at least one
        /// of them.
        /// </summary>
        protected void AddMultiMatchCrossFields<TResult, TFeld, TCondition>(DtoSearchParameter<TResult, TFeld, TCondition> searchParameter, ICollection<Action<QueryDescriptor<TResult>>> musts) where TResult : DtoDocument where TFeld : struct
        {
            musts.Add(BuildMultiMatchCrossFieldsQuery<TResult>(searchParameter.Suchbegriff, CombinedFields.ToArray()));
        }


        /// <summary>
        /// stellt Phrase in sicher
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="phrase">Phrase</param>
        /// <param name="mustsOrShoulds">Bool-Abfrage-Teil</param>
        protected void AddMultiMatchPhrase<T>(string phrase, ICollection<Action<QueryDescriptor<T>>> mustsOrShoulds) where T : DtoDocument
        {
            // The phrase runs against the same CombinedFields list as the combined_fields query.
            // The text is used as given; quotes are not stripped here.
            mustsOrShoulds.Add(BuildMultiMatchPhraseQuery<T>(phrase, CombinedFields.ToArray()));
        }

        /// <summary>
        /// Fügt Suchbegriffe in Bool-Abfrage ein
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="suchbegriff">Suchbegriff</param>
        /// <param name="mustsOrShoulds">Bool-Abfrage-Teil</param>
        protected void AddMultiMatchBestFields<T>(string suchbegriff, ICollection<Action<QueryDescriptor<T>>> mustsOrShoulds) where T : DtoDocument
        {
            // The field list comes solely from BestFields, which is empty unless a subclass
            // overrides it.
            mustsOrShoulds.Add(BuildMultiMatchBestFieldsQuery<T>(suchbegriff, BestFields.ToArray()));
        }


        protected void AddStopwordsInNumbersMatch<T>(string suchbegriff, ICollection<Action<QueryDescriptor<T>>> shoulds) where T : DtoDocument
        {
            // The standard analyzer is forced at query time over the fields' own search analyzers,
            // so the text is tokenized the same way for all NumberFields.
            shoulds.Add(BuildMultiMatchStandardAnalyzerQuery<T>(suchbegriff, NumberFields.ToArray()));
        }
        #endregion

        #region BuildQueries

        /// <summary>
        /// Three clauses of rising strictness on the same field prefix: exact phrase, any term, all
        /// terms. A document containing the exact phrase matches all three and scores highest. One
        /// with only some terms matches just the second. The "*" suffix also covers every field
        /// whose name starts with feld.
        /// </summary>
        protected static IList<Action<QueryDescriptor<T>>> BuildShouldSingleQuery<T>(string suchbegriff, string feld) where T : DtoDocument =>
        [
            // MUSS: kein MinimumShouldMatch ("one-of-them"), da nur eine Single-Query vorhanden.
            s => s.MultiMatch(mm => mm
                .Query(suchbegriff)
                .Fields(Fields.FromString(feld + "*")) // Suchen auch in _analysed, this is "all-field-without-wildcards"
                .Type(TextQueryType.Phrase) // Same as MatchQuery with type phrase and slop of 0. 
            ),
            s => s.MultiMatch(mm => mm
                .Query(suchbegriff)
                .Fields(Fields.FromString(feld + "*")) // Suchen auch in _analysed
                .Type(TextQueryType.MostFields) // Score aus allen passenden Feldern
            ),
            s => s.MultiMatch(mm => mm
                .Operator(Operator.And) // STRICT
                .Query(suchbegriff)
                .Fields(Fields.FromString(feld + "*")) // Suchen auch in _analysed
                .Type(TextQueryType.MostFields)
            )
        ];

        /// <summary>
        /// Erzeugt Suchanfrage für Limitierung anhand eines Wertes.
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="feld">Feldname</param>
        /// <param name="value">Wert</param>
        /// <returns>Suchanfrage</returns>
        protected static Action<QueryDescriptor<T>> BuildLimitationQuery<T>(string feld, string value) where T : DtoDocument => m => m
                    .Match(ma => ma
                    .Field(feld)
                    .Query(value)
        );

        /// <summary>
        /// The values are enumerated inside the lambda, each time the descriptor action runs, not
        /// when this method is called. Terms are compared exactly, without analysis.
        /// </summary>
        protected static Action<QueryDescriptor<T>> BuildLimitationsQuery<T>(string feld, IEnumerable<string> values) where T : DtoDocument => m => m
                    .Terms(t => t
                        .Field(feld)
                        .Terms(new TermsQueryField(values.Select(v => (FieldValue)v).ToArray())
        ));

        /// <summary>
        /// Erzeugt Suchanfrage für Dokumente, in denen das Feld vorhanden ist.
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="feld">Feldname</param>
        /// <returns>Suchanfrage</returns>
        protected static Action<QueryDescriptor<T>> BuildExistsQuery<T>(string feld) where T : DtoDocument => m => m
                    .Exists(e => e
                    .Field(feld)
        );

        /// <summary>
        /// Erzeugt Suchanfrage für Texte, die mit dem Wert anfangen.
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="feld">Feldname</param>
        /// <param name="value">Wert</param>
        /// <param name="caseInsensitive">Groß- und Kleinschreibung ignorieren</param>
        /// <returns>Suchanfrage</returns>
        protected static Action<QueryDescriptor<T>> BuildStartsWithQuery<T>(string feld, string value, bool caseInsensitive = true) where T : DtoDocument => m => m
                    .Wildcard(ma => ma
                        .CaseInsensitive(caseInsensitive)
                        .Field(feld)
                        .Value(value + "*")
        );

        /// <summary>
        /// Erzeugt Suchanfrage für Texte, die den Wert enthalten.
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="feld">Feldname</param>
        /// <param name="value">Wert</param>
        /// <param name="caseInsensitive">Groß- und Kleinschreibung ignorieren</param>
        /// <returns>Suchanfrage</returns>
        protected static Action<QueryDescriptor<T>> BuildContainsQuery<T>(string feld, string value, bool caseInsensitive = true) where T : DtoDocument => m => m
                    .Wildcard(ma => ma
                        .CaseInsensitive(caseInsensitive)
                        .Field(feld)
                        .Value("*" + value + "*")
        );

        /// <summary>
        /// Erzeugt eine Suchanfrage, um eine Suchbegriff mit den angegebenen Feldern abzugleichen. 
        /// Jedes Feld wird anhand des angegebenen Suchanalysators analysiert.
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="suchbegriff">Suchbegriff</param>
        /// <param name="felder">Felder</param>
        /// <returns>Suchanfrage</returns>
        private static Action<QueryDescriptor<T>> BuildMultiMatchStandardAnalyzerQuery<T>(string suchbegriff, string[] felder) where T : DtoDocument => s => s
                .MultiMatch(mm => mm
                    .Query(suchbegriff)
                    .Fields(Fields.FromStrings(felder))
                    .Type(TextQueryType.MostFields)
                    .Operator(Operator.And)
                    .Analyzer(AnalyzerStandard)
        );

        /// <summary>
        /// Erzeugt eine Suchanfrage, um einen Suchbegriff gegenüber mehreren Feldern abzugleichen. 
        /// Das Query erstellt für jedes Quellfeld eine getrennte Sammlung von Ausdrücken mit Bezug auf das analysierte Feld. 
        /// Das Match-Query-cross_fields-Punktergebnis wird dann berechnet, indem diese Ausdrücke feldübergreifend gelöst werden
        /// Die Analyzer müssen identisch sein.
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="suchbegriff">Suchbegriff</param>
        /// <param name="felder">Felder</param>
        /// <returns>Suchanfrage</returns>
        private static Action<QueryDescriptor<T>> BuildMultiMatchCrossFieldsQuery<T>(string suchbegriff, string[] felder) where T : DtoDocument => s => s
                .MultiMatch(mm => mm
                    .Query(suchbegriff)
                    .Fields(Fields.FromStrings(felder)) 
                    .Type(TextQueryType.CrossFields)
                    .Operator(Operator.And)
        );

        /// <summary>
        /// Erzeugt eine Suchanfrage, um eine Suchbegriff als Phrase mit den angegebenen Felder abzugleichen. 
        /// Jedes Feld wird anhand des angegebenen Suchanalysators analysiert.
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="suchbegriff">Suchbegriff</param>
        /// <param name="felder">Felder</param>
        /// <returns>Suchanfrage</returns>
        protected static Action<QueryDescriptor<T>> BuildMultiMatchPhraseQuery<T>(string suchbegriff, string[] felder) where T : DtoDocument => s => s
                .MultiMatch(mm => mm
                    .Query(suchbegriff)
                    .Fields(Fields.FromStrings(felder))
                    .Type(TextQueryType.Phrase)
        );

        /// <summary>
        /// Erzeugt eine Suchanfrage, um einen Suchbegriff gegenüber mehreren Feldern abzugleichen. Die Bewertung ist anhand des besten Feldes
        /// Das Abfrageergebnis ist vom besten Feld abhängig. 
        /// Best-Fields-Abfragen generieren eine Match-Abfrage für jedes Quellfeld und umschließen sie alle in einer Disjunction-Max-Query.
        /// Die Idee liegt darin, dass alle Felder den gleichen oder ähnlichen Text kodiert haben sollten 
        /// (kann der Suchbegriff tatsächlich in ein Feld oder im anderen vorkommen, so wird dieser besser als score bewertet).
        /// Anmerkung: Es ist nicht wichtig, dass alle Felder übereinstimmen, hibrit_query geht hibrid vor, sieht nur ob Kriterium wahr oder falsch und berechnet ein score.
        /// >> Verwendung: AEAO-Query für Kanzleien und Drittmarken
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="suchbegriff">Suchbegriff</param>
        /// <param name="felder">Felder</param>
        /// <returns>Suchanfrage</returns>
        private static Action<QueryDescriptor<T>> BuildMultiMatchBestFieldsQuery<T>(string suchbegriff, string[] felder) where T : DtoDocument => s => s
                .MultiMatch(mm => mm
                    .Query(suchbegriff)
                    .Fields(Fields.FromStrings(felder))
                    .Type(TextQueryType.BestFields)
        );

        /// <summary>
        /// Erzeugt eine Suchanfrage, um einen Suchbegriff gegenüber mehreren Feldern abzugleichen. Die Bewertung ist anhand des besten Feldes gleich verteilt
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="suchbegriff">Suchbegriff</param>
        /// <param name="felder">Felder</param>
        /// <returns>Suchanfrage</returns>
        private static Action<QueryDescriptor<T>> BuildCombinedFieldsQuery<T>(string suchbegriff, string[] felder) where T : DtoDocument => m => m
                    .CombinedFields(c => c
                    .Query(suchbegriff)
                    .Fields(Fields.FromStrings(felder)) 
                    .Operator(CombinedFieldsOperator.And) // STRICT
                    .ZeroTermsQuery(CombinedFieldsZeroTerms.All)
        );

        /// <summary>
        /// Erzeugt eine Must-Suchanfrage mit mehreren Limitierungen
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="limitations">Limitierungen</param>
        /// <returns>Suchanfrage</returns>
        protected static Action<QueryDescriptor<T>> BuildMultipleMustLimitationsQuery<T>(Dictionary<string, string> limitations) where T : DtoDocument => q => q
            .Bool(b => b.Must(limitations.Select(l => BuildLimitationQuery<T>(l.Key, l.Value)).ToArray()));

        /// <summary>
        /// Erzeugt eine (kombinierte) Bool-Query.
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="b">Bool-Query-Descriptor</param>
        /// <param name="minimumShouldMatch">Minimum ShouldMatch</param>
        /// <param name="should">Should</param>
        /// <param name="must">Must</param>
        /// <param name="filter">Filter</param>
        protected static void BuildBoolQuery<T>(BoolQueryDescriptor<T> b, int minimumShouldMatch, IEnumerable<Action<QueryDescriptor<T>>> should, IEnumerable<Action<QueryDescriptor<T>>> must, IEnumerable<Action<QueryDescriptor<T>>> filter) where T : DtoDocument =>
            b.MinimumShouldMatch(minimumShouldMatch)
            .Should(should.ToArray())
            .Must(must.ToArray())
            .Filter(filter.ToArray());

        /// <summary>
        /// Erzeugt eine (kombinierte) Bool-Query.
        /// </summary>
        /// <typeparam name="T">Type des Objekts</typeparam>
        /// <param name="b">Bool-Query-Descriptor</param>
        /// <param name="minimumShouldMatch">Minimum ShouldMatch</param>
        /// <param name="should">Should</param>
        protected static BoolQueryDescriptor<T> BuildBoolQuery<T>(BoolQueryDescriptor<T> b, int minimumShouldMatch, IEnumerable<Action<QueryDescriptor<T>>> should) where T : DtoDocument =>
            b.MinimumShouldMatch(minimumShouldMatch)
            .Should(should.ToArray());

        #endregion
    }
}
