/*
 * Builds the Elasticsearch query for the article management. BuildSearchQuery fills a bool query
 * with filters from the article condition and the mandant, then adds either clauses for one mapped
 * field or, for a free search, the stopword, phrase and combined-field clauses. There is no date
 * decay and no per-thread state, so the combined fields are a fixed list that weights kurztext_all
 * by 3 and size.nummern by 4. TryAddEinschraenkung limits hits to the given catalogs in the
 * bereich field and, if requested, to articles that have a lagernr value.
 */
using Elastic.Clients.Elasticsearch.QueryDsl;
using Alvedor.ElasticSearch.Library.Factories.Contracts;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvedor.ElasticSearch.Library.Services
{
    /// <summary>
    /// Service klasse zum erstellen von Abfragen der Daten des Modulbereichs "Artikelverwaltung".
    /// </summary>
    internal class QueryArtikelService : QueryBaseService
    {
        /// <summary>
        /// Der Name des Lagarnd Field, welches im Index hinterlegt ist.
        /// </summary>
        private const string EinschraenkungLagerndName = "lagernr";

        /// <summary>
        /// Factory zum Ermitteln der Feldnamen.
        /// </summary>
        private readonly IFieldMapperFactory _fieldMapperFactory;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="QueryArtikelService" />.
        /// </summary>
        internal QueryArtikelService(
            IFieldMapperFactory fieldMapperFactory)
        {
            // The factory is only used to turn a selected Feld into the index field name.
            _fieldMapperFactory = fieldMapperFactory;
        }

        /// <inheritdoc cref="QueryBaseService.DocumentIdFieldName"/>
        protected override string DocumentIdFieldName => "schluessel.keyword";

        /// <inheritdoc cref="QueryBaseService.EinschraenkungName"/>
        protected override string EinschraenkungName => "bereich";

        /// <inheritdoc cref="QueryBaseService.CombinedFields"/>
        protected override IEnumerable<string> CombinedFields => new[]
        {
            "benutzer_all^2",
            "kurztext_all^3",

            "kurztext_all.forward_gram",
            "kurztext_all.reverse_gram",

            "nummern_all",
            "teilnummern_all",
            "size",
            "size.nummern^4",
            "size.einheiten"
        };

        /// <inheritdoc cref="QueryBaseService.NumberFields"/>
        protected override IEnumerable<string> NumberFields => new[]
        {
            "nummern_all",
            "teilnummern_all"
        };

        /// <inheritdoc cref="QueryBaseService.BuildSearchQuery"/>
        public override void BuildSearchQuery<TResult, TFeld, TCondition>(
            QueryDescriptor<TResult> queryDescriptor,
            DtoSearchParameter<TResult, TFeld, TCondition> searchParameter,
            string mandant)
        {
            queryDescriptor.Bool(b =>
                                 {
                                     var shoulds = new List<Action<QueryDescriptor<TResult>>>();
                                     var musts = new List<Action<QueryDescriptor<TResult>>>();
                                     var filters = new List<Action<QueryDescriptor<TResult>>>();

                                     // Here the restriction only adds filters and has no effect on
                                     // the field lists, so its position affects only the order of
                                     // the filters.
                                     TryAddEinschraenkung(searchParameter, filters);   
                                     TryAddMandant(mandant, filters);

                                     // With a field selected, only that field is searched.
                                     // Otherwise the term runs against the number fields, as a
                                     // phrase and over the combined fields.
                                     if (searchParameter.Feld.HasValue)
                                     {
                                         var fieldName = _fieldMapperFactory.GetMapper<TFeld>().Name(searchParameter.Feld.Value);
                                         // In this branch only musts receives clauses and shoulds
                                         // stays empty.
                                         musts.AddRange(BuildShouldSingleQuery<TResult>(searchParameter.Suchbegriff, fieldName));
                                     }
                                     else
                                     {
                                         AddStopwordsInNumbersMatch(searchParameter.Suchbegriff, musts);

                                         AddMultiMatchPhrase(searchParameter.Suchbegriff, musts);

                                         // Each read of CombinedFields returns a new array, so the
                                         // list cannot be changed between searches.
                                         AddCombinedFields(searchParameter, shoulds);
                                     }

                                     BuildBoolQuery(b,
                                                    searchParameter.Feld.HasValue ? 1 : 0, // Wenn Feld vorhanden nur mindestens ein Treffer in den Mustern ODER wenn kein Feld ausgewählt einen Treffer in den Mustern UND Combined Felder muss passen
                                                    musts,
                                                    shoulds,
                                                    filters);
                                 });
        }

        /// <inheritdoc cref="QueryBaseService.TryAddEinschraenkung"/>
        protected override void TryAddEinschraenkung<TResult, TFeld, TCondition>(
            DtoSearchParameter<TResult, TFeld, TCondition> searchParameter,
            ICollection<Action<QueryDescriptor<TResult>>> filters)
        {
            // Any other condition type, or null, adds no filter, so the articles are then limited
            // only by mandant and search term.
            if (searchParameter.Einschraenkung is DtoArtikelCondition artikelCondition)
            {
                if (artikelCondition.Kataloge != null && artikelCondition.Kataloge.Any())
                {
                    // Catalogs are matched against the bereich field named by EinschraenkungName.
                    // A null or empty list leaves every catalog allowed.
                    filters.Add(BuildLimitationsQuery<TResult>(EinschraenkungName, artikelCondition.Kataloge));
                }

                // The stock limitation only requires that lagernr exists in the document, whatever
                // its value. When NurLagernde is false nothing is added, so stocked and unstocked
                // articles are both returned.
                if (artikelCondition.NurLagernde)
                {
                    filters.Add(BuildExistsQuery<TResult>(EinschraenkungLagerndName));
                }
            }
        }
    }
}
