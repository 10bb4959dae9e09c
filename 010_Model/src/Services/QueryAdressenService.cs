/*
 * Builds the Elasticsearch query for address searches by supplying the base class's field lists
 * and overriding two query steps. BuildSearchQuery gathers should, must and filter clauses as
 * actions on a QueryDescriptor. It adds restriction and client filters first, then text clauses,
 * either for one mapped field or across the field lists. Everything then goes to BuildBoolQuery
 * with a computed minimum should match. The clauses take effect only when those actions are
 * applied to a descriptor.
 */
using Elastic.Clients.Elasticsearch;
using Elastic.Clients.Elasticsearch.QueryDsl;
using Alvedor.ElasticSearch.Library.Factories.Contracts;
using Alvedor.ElasticSearch.Library.Helper;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using Alvedor.ElasticSearch.Library.Model.Enums;
using System;
using System.Linq;

namespace Alvedor.ElasticSearch.Library.Services
{
    internal class QueryAdressenService : QueryBaseService
    {
        private readonly IFieldMapperFactory _fieldMapperFactory;


        internal QueryAdressenService(IFieldMapperFactory fieldMapperFactory)
        {
            _fieldMapperFactory = fieldMapperFactory;
        }


        /// <summary>
        /// The keyword subfield makes the document id match as one exact term rather than as
        /// analysed text.
        /// </summary>
        protected override string DocumentIdFieldName => "adrnrges.keyword";

        /// <summary>
        /// Field patterns use Elasticsearch notation: ^2 doubles a field's weight, and a trailing *
        /// takes in every field with that prefix.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> CombinedFields =>
            new[]
            {
                "adrnrges^2",
                "adrnrges.forward_gram^2",
                "adrnrges.reverse_gram^2",
                "adrnrges.teil",
                "adrnra*",
                "vorname*",
                "name*",
                "zusatz*",
                "strasse*",
                "sperrvermerktext*",
                "infotext*",
                "rechnungsmail*",
                "hinweis*",
                "selekt*",
                "benutzerfelder_all*",
                "ort*",
                "plz",
                "telefonnummern.teil",
                "emailadressen",
                "websites*",
                "bank",
                "anrede",
                "kontakte_*",
                "nummern_all"
            };

        protected override System.Collections.Generic.IEnumerable<string> NumberFields =>
            new[] { "nummern_all" };

        /// <summary>
        /// These phone number variants are kept apart from the combined fields.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> BestFields =>
            new[]
            {
                "telefonnummern",
                "telefonnummern.mit_laendervorwahl",
                "telefonnummern.ohne_laendervorwahl"
            };


        public override void BuildSearchQuery<TResult, TFeld, TCondition>(QueryDescriptor<TResult> queryDescriptor,
                                                                          DtoSearchParameter<TResult, TFeld, TCondition>
                                                                              searchParameter, string mandant)
        {
            queryDescriptor.Bool(b =>
                                 {
                                     var shoulds =
                                         new System.Collections.Generic.List<Action<QueryDescriptor<TResult>>>();
                                     var musts =
                                         new System.Collections.Generic.List<Action<QueryDescriptor<TResult>>>();
                                     var filters =
                                         new System.Collections.Generic.List<Action<QueryDescriptor<TResult>>>();

                                     // Filters are added before any text clause because the
                                     // minimum should match below depends on whether a filter
                                     // exists.
                                     TryAddEinschraenkung(searchParameter, filters);
                                     TryAddMandant(mandant, filters);

                                     // With a known field, the enum value is mapped to its
                                     // Elasticsearch name and only that field is searched.
                                     // Otherwise the phrase, best-fields and cross-field matches
                                     // are all offered as alternatives in shoulds.
                                     if (searchParameter.Feld.HasValue)
                                     {
                                         //Bei bekanntem Feldzugriff
                                         string elasticFeldname =
                                             _fieldMapperFactory.GetMapper<TFeld>().Name(searchParameter.Feld.Value);
                                         shoulds.AddRange(BuildShouldSingleQuery<TResult>(
                                                              searchParameter.Suchbegriff,
                                                              elasticFeldname));
                                     }
                                     else
                                     {
                                         //Bei unbekanntem Feldzugriff
                                         AddMultiMatchPhrase(searchParameter.Suchbegriff, shoulds);

                                         AddMultiMatchBestFields(searchParameter.Suchbegriff, shoulds);

                                         AddMultiMatchCrossFields(searchParameter, shoulds);
                                     }

                                     // The value is 0 only when filters exist and there is no
                                     // usable text clause, because shoulds are empty or the term
                                     // is blank; then the filters alone select documents. Example:
                                     // a filter plus the term "Meier" with shoulds gives 1, so a
                                     // text match is required. A filter with a blank term gives 0.
                                     // No filter always gives 1.
                                     int minimumShouldMatch = filters.Any() &&
                                                              !(shoulds.Any() &&
                                                                !string.IsNullOrWhiteSpace(searchParameter.Suchbegriff))
                                         ? 0
                                         : 1;

                                     BuildBoolQuery(b, minimumShouldMatch, shoulds, musts, filters);
                                 });
        }

        protected override void TryAddEinschraenkung<TResult, TFeld, TCondition>(
            DtoSearchParameter<TResult, TFeld, TCondition> searchParameter,
            System.Collections.Generic.ICollection<Action<QueryDescriptor<TResult>>> filters)
        {
            // The cast goes through object so the generic condition can be tested with as. Any
            // other condition type gives null and adds no filters.
            var einschraenkung =
                (object)searchParameter.Einschraenkung as DtoAdresseCondition;
            if (einschraenkung != null && einschraenkung.Filters != null && einschraenkung.Filters.Any())
            {
                //Mehrere Atribute können pro Filter-Typ gesetzt werden, überall ist impliziert ODER verknüpft
                foreach (DtoConditionFilter filter in einschraenkung.Filters)
                {
                    var filterShoulds = new System.Collections.Generic.List<Action<QueryDescriptor<TResult>>>();
                    // A filter type can map to several fields, and one clause is collected per
                    // field.
                    foreach (string feldname in AdressenFilterType.GetFeldnamen(filter.Typ))
                    {
                        switch (filter.Typ)
                        {
                            // adrges values are uppercased and matched through
                            // BuildLimitationQuery. Every other type goes through
                            // BuildStartsWithQuery with the value unchanged.
                            case "adrges":
                                filterShoulds.Add(BuildLimitationQuery<TResult>(feldname,
                                                                                filter.Value.ToUpper()));
                                break;
                            default:
                                filterShoulds.Add(BuildStartsWithQuery<TResult>(feldname, filter.Value, true));
                                break;
                        }
                    }

                    // Each filter entry becomes one nested bool with minimum should match 1, so
                    // any one of its fields is enough. The lambda captures this iteration's own
                    // list, so entries never share clauses.
                    filters.Add(q => q.Bool(b => BuildBoolQuery(b, 1, filterShoulds)));
                }
            }
        }
    }
}
