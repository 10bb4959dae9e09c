/*
 * Builds the Elasticsearch query for activity searches. A bool query is wrapped in a function
 * score so that text relevance is multiplied by a Gaussian decay on the edit date. Inside, the
 * owner, status and typed-entry restrictions and the client filter are gathered first. Text
 * clauses are then chosen by whether a field is given and whether TryGetPhrase extracts a phrase
 * from the term. The general text requirement sits in musts, so shoulds only raise the score, and
 * the minimum should match is 1 only for a single-field search.
 */
using Elastic.Clients.Elasticsearch;
using Elastic.Clients.Elasticsearch.QueryDsl;
using Alvedor.ElasticSearch.Library.Factories.Contracts;
using Alvedor.ElasticSearch.Library.Helper;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using Alvedor.ElasticSearch.Library.Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvedor.ElasticSearch.Library.Services
{
    internal partial class QueryAktivitaetenService : QueryBaseService
    {
        /// <summary>
        /// Used only to translate a given Feld value into an Elasticsearch field name.
        /// </summary>
        private readonly IFieldMapperFactory _fieldMapperFactory;

        /// <summary>
        /// The owner restriction is matched exactly against this field.
        /// </summary>
        private const string EigentuemerFieldName = "eigentuemer";


        internal QueryAktivitaetenService(IFieldMapperFactory fieldMapperFactory)
        {
            _fieldMapperFactory = fieldMapperFactory;
        }


        /// <summary>
        /// Status codes passed for the Offen restriction. Each read returns a new array, so a
        /// caller changing it cannot affect later queries.
        /// </summary>
        private IEnumerable<string> AktivitaetenStatusOffen =>
            new[]
            {
                "100",
                "200",
                "210"
            };

        /// <summary>
        /// The single status code used for the Erledigt restriction.
        /// </summary>
        private string AktivitaetenStatusErledigt => "300";

        /// <summary>
        /// The keyword subfield makes the activity id match as one exact term.
        /// </summary>
        protected override string DocumentIdFieldName => "aktivitaetenid.keyword";

        /// <summary>
        /// Both status restrictions filter on this field name.
        /// </summary>
        protected override string EinschraenkungName => "status";

        /// <summary>
        /// ^4 gives the id and subject fields four times the weight of unboosted fields, and ^2
        /// gives double. A trailing * pulls in every field with that prefix.
        /// </summary>
        protected override IEnumerable<string> CombinedFields => new[]
                                                                 {
                                                                     "aktivitaetenid^4",
                                                                     "benutzerfelder_all_text*^2",
                                                                     "betreff*^4",
                                                                     "infoeintraege*^2",
                                                                     "selekt*",
                                                                     "bemerkungen*",
                                                                     "nummern_all",
                                                                     "teilnummern_all"
                                                                 };

        /// <summary>
        /// These number fields also appear in the combined fields list.
        /// </summary>
        protected override IEnumerable<string> NumberFields => new[]
                                                               {
                                                                   "nummern_all",
                                                                   "teilnummern_all"
                                                               };

        public override void BuildSearchQuery<TResult, TFeld, TCondition>(QueryDescriptor<TResult> queryDescriptor,
                                                                          DtoSearchParameter<TResult, TFeld, TCondition>
                                                                              searchParameter, string mandant)
        {
            // With BoostMode Multiply, the bool query's score is multiplied by the decay factor,
            // so the edit date reorders text matches rather than replacing their relevance. The
            // Gaussian decay is centred on now: edits within Offset keep factor 1, and at Offset
            // plus Scale the factor equals Decay. For example, with a Decay of 0.5, an activity
            // edited that long ago keeps half its text score.
            queryDescriptor.FunctionScore(f =>
                                          {
                                              //Enthält die im BoostMode über die beiden Strategien abhängig von den Scores die endgültigen Scores
                                              //Strategie Multiply: [Aktuell aktive Strategie]
                                              //Die Werte des relevance_score fließen in die Formel ein (Score ist also abhängig vom Suchbegriff-Treffer)

                                              //Strategie Replace: [Aktuell nicht genutzt]
                                              //Die Werte des relevance_score werden durch Custom Logik ersetzt, die auf innerhalb der gewählten Kriterien (Functions)
                                              //vergebene Punkte fest verknüpft.
                                              f.BoostMode(FunctionBoostMode.Multiply)
                                               .Functions(fs => fs
                                                                .Gauss(new DateDecayFunction
                                                                       {
                                                                           Field = EditDateFieldName,
                                                                           Placement = new
                                                                               DecayPlacement<DateMath, Duration>
                                                                               {
                                                                                   Origin = DateMath.Now,
                                                                                   Offset = TimeDecayOffset,
                                                                                   Scale = TimeDecayScale,
                                                                                   Decay = TimeDecay
                                                                               }
                                                                       }))
                                               .Query(q => q.Bool(b =>
                                                                  {
                                                                      var shoulds =
                                                                          new System.Collections.Generic.List<
                                                                              Action<QueryDescriptor<
                                                                                  TResult>>>();
                                                                      var musts =
                                                                          new System.Collections.Generic.List<
                                                                              Action<QueryDescriptor<
                                                                                  TResult>>>();
                                                                      var filters =
                                                                          new System.Collections.Generic.List<
                                                                              Action<QueryDescriptor<
                                                                                  TResult>>>();

                                                                      // These only add to filters and leave the text
                                                                      // clauses untouched. They must run before
                                                                      // BuildBoolQuery receives the lists.
                                                                      TryAddEinschraenkung(searchParameter, filters);
                                                                      TryAddMandant(mandant, filters);

                                                                      // The phrase is computed once and reused by both
                                                                      // branches. When one is found, it replaces the raw
                                                                      // term in the phrase query.
                                                                      bool hasPhrase = TryGetPhrase(
                                                                          searchParameter.Suchbegriff,
                                                                          out var suchbegriffNumbersPhrase);
                                                                      //Bei bekanntem Feldzugriff
                                                                      if (searchParameter.Feld.HasValue)
                                                                      {
                                                                          string elasticFeldname =
                                                                              _fieldMapperFactory.GetMapper<TFeld>()
                                                                                                 .Name(searchParameter
                                                                                                           .Feld.Value);
                                                                          // With a phrase, only a phrase match on the one
                                                                          // mapped field is offered. Otherwise the usual
                                                                          // single-field should clauses are built from the raw
                                                                          // term.
                                                                          if (hasPhrase)
                                                                          {
                                                                              shoulds.Add(
                                                                                  BuildMultiMatchPhraseQuery<TResult>(
                                                                                      suchbegriffNumbersPhrase,
                                                                                      new[] { elasticFeldname }));
                                                                          }
                                                                          else
                                                                          {
                                                                              shoulds.AddRange(BuildShouldSingleQuery<
                                                                                               TResult>(
                                                                                                   searchParameter
                                                                                                       .Suchbegriff,
                                                                                                   elasticFeldname));
                                                                          }
                                                                      }
                                                                      else
                                                                      {
                                                                          //Bei unbekanntem Feldzugriff
                                                                          if (hasPhrase)
                                                                          {
                                                                              // Here the phrase goes into musts, so every hit must
                                                                              // contain it, whereas without a phrase the phrase
                                                                              // match is just one optional should clause.
                                                                              AddMultiMatchPhrase(
                                                                                  suchbegriffNumbersPhrase, musts);
                                                                          }
                                                                          else
                                                                          {
                                                                              // AddStopwordsInNumbersMatch and the phrase match
                                                                              // land in shoulds and only raise the score.
                                                                              // AddCombinedFields puts the required clause into
                                                                              // musts and receives the whole search parameter
                                                                              // rather than just the term.
                                                                              AddStopwordsInNumbersMatch(
                                                                                  searchParameter.Suchbegriff,
                                                                                  shoulds);

                                                                              AddMultiMatchPhrase(
                                                                                  searchParameter.Suchbegriff,
                                                                                  shoulds);

                                                                              AddCombinedFields(searchParameter,
                                                                                     musts);
                                                                          }
                                                                      }

                                                                      // With a known field, all text clauses are shoulds,
                                                                      // so at least one must match (1). Without a field,
                                                                      // the requirement lies in musts and shoulds stay
                                                                      // optional (0). Example: Feld set with the term
                                                                      // "Angebot" gives 1; no Feld gives 0.
                                                                      int minimumShouldMatch =
                                                                          searchParameter.Feld.HasValue ? 1 : 0;

                                                                      BuildBoolQuery(b,
                                                                          minimumShouldMatch,
                                                                          shoulds,
                                                                          musts,
                                                                          filters);
                                                                  }));
                                          });
        }

        protected override void TryAddEinschraenkung<TResult, TFeld, TCondition>(
            DtoSearchParameter<TResult, TFeld, TCondition> searchParameter,
            System.Collections.Generic.ICollection<Action<QueryDescriptor<TResult>>> filters)
        {
            // The cast goes through object because the condition type is generic. A different
            // condition type yields null and adds no restriction at all.
            var einschraenkung =
                (object)searchParameter.Einschraenkung as DtoAktivitaetCondition;
            if (einschraenkung != null)
            {
                // The owner is uppercased before the exact match. A null or empty owner adds no
                // filter.
                if (!string.IsNullOrEmpty(einschraenkung.Eigentuemer))
                {
                    filters.Add(BuildLimitationQuery<TResult>(EigentuemerFieldName,
                                                              einschraenkung.Eigentuemer.ToUpper()));
                }

                // Offen passes all three open codes to BuildLimitationsQuery, and Erledigt passes
                // the single done code to BuildLimitationQuery. Any other enum value falls through
                // the switch and adds no status filter.
                if (einschraenkung.Status.HasValue)
                {
                    switch (einschraenkung.Status)
                    {
                        case AktivitaetConditionStatus.Offen:
                            filters.Add(BuildLimitationsQuery<TResult>(EinschraenkungName,
                                                                       AktivitaetenStatusOffen));
                            break;
                        case AktivitaetConditionStatus.Erledigt:
                            filters.Add(BuildLimitationQuery<TResult>(EinschraenkungName,
                                                                      AktivitaetenStatusErledigt));
                            break;
                    }
                }

                // Each filter entry becomes one clause in filters. A null or empty list adds
                // nothing.
                if (einschraenkung.Filters != null && einschraenkung.Filters.Any())
                {
                    //Mehrere Atribute können pro Filter-Typ gesetzt werden, überall ist impliziert ODER verknüpft
                    foreach (DtoConditionFilter filter in einschraenkung.Filters)
                    {
                        var filterShoulds = new List<Action<QueryDescriptor<TResult>>>();

                        // The filter type decides both the fields, through GetFeldnamen, and how
                        // the value is compared for each of them.
                        foreach (string feldname in AktivitaetenFilterType.GetFeldnamen(filter.Typ))
                        {
                            // aid and art are matched exactly with the caller's casing, and adrges
                            // and vnrges exactly after uppercasing. betr and inf go through
                            // BuildContainsQuery.
                            switch (filter.Typ)
                            {
                                case "aid":
                                case "art":
                                    filterShoulds.Add(BuildLimitationQuery<TResult>(feldname,
                                                                                    filter.Value));
                                    break;
                                case "adrges":
                                case "vnrges":
                                    filterShoulds.Add(BuildLimitationQuery<TResult>(feldname,
                                                                                    filter.Value.ToUpper()));
                                    break;
                                case "betr":
                                case "inf":
                                    filterShoulds.Add(BuildContainsQuery<TResult>(feldname, filter.Value, true));
                                    break;
                                // The default also catches any type not named above, so a new
                                // filter type gets BuildStartsWithQuery unless it is given its own
                                // case.
                                default:
                                    filterShoulds.Add(BuildStartsWithQuery<TResult>(feldname, filter.Value, true));
                                    break;
                            }
                        }

                        // A nested bool with minimum should match 1 means any one field of this
                        // entry is enough, while separate entries each add their own clause. The
                        // lambda captures this iteration's new list.
                        filters.Add(q => q.Bool(b => BuildBoolQuery(b, 1, filterShoulds)));
                    }
                }
            }
        }
    }
}
