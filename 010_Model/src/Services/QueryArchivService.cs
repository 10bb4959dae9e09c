/*
 * Builds the Elasticsearch query for the document archive with folder structure. BuildSearchQuery
 * wraps a bool query in a function score whose Gauss decay on the edit date multiplies each text
 * score, so recently edited documents rank higher. Inside the bool callback the archive
 * restriction and the mandant are added as filters first. After that comes either a query on one
 * mapped field or, for a free search, the stopword, phrase and combined-field clauses.
 * TryAddEinschraenkung turns an archive condition into filters for references, folders and
 * document types, and stores the condition's OCR flag in a thread-local that decides whether
 * CombinedFields also returns the OCR text field.
 */
using Elastic.Clients.Elasticsearch;
using Elastic.Clients.Elasticsearch.QueryDsl;
using Alvedor.ElasticSearch.Library.Factories.Contracts;
using Alvedor.ElasticSearch.Library.Helper;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Alvedor.ElasticSearch.Library.Services
{
    /// <summary>
    /// Service klasse zum erstellen von Abfragen der Daten des Modulbereichs "Dokumentenarchiv mit Ordnerstruktur".
    /// </summary>
    internal class QueryArchivService : QueryBaseService
    {
        /// <summary>
        /// Der Name des OCR Field, welches im Index hinterlegt ist.
        /// </summary>
        private const string OcrTextFieldName = "ocrtext";

        /// <summary>
        /// Der Name des OrdnerId Fields, welches im Index hinterlegt ist.
        /// </summary>
        private const string OrdnerIdFieldName = "ordnerid";

        /// <summary>
        /// Der Name des Dokumenttyp Fields, welches im Index hinterlegt ist.
        /// </summary>
        private const string DokumentTypFieldName = "keyword_upper_dokumenttyp";

        /// <summary>
        /// Numerischer Wert des BezugArt, der für den Bezug "Adresse" benutzt wird.
        /// </summary>
        private const int BezugArtAdresse = 4;

        /// <summary>
        /// Factory zum Ermitteln der Feldnamen.
        /// </summary>
        private readonly IFieldMapperFactory _fieldMapperFactory;

        /// <summary>
        /// Gibt je Thread an, ob das OCR Feld in die Combined Search Felder aufgenommen wird.
        /// </summary>
        private readonly ThreadLocal<bool> _ocrSearch = new();

        /// <summary>
        /// List of Fields which will be used to lookup value in combined approach.
        /// </summary>
        private readonly List<string> _combinedFields = new()
        {
            // "Benutzerbezogene Felder zum Suchen mit erhöhter Relevanz"
            "betreff*^2",
            "bemerkung*^2",
            "benutzerfelder_all*",

            // "Nach diesen Kriterien in allen Dokumenten suchen"
            "dokumenttyp",
            "dokumenttyp.forward_gram",
            "dokumenttyp.reverse_gram",
            "bezugsbemerkungen*",
            "dateiname*",

            // "Zwischen den Feldern"
            "nummern_all",
            "teilnummern_all"
        };

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="QueryArchivService" />.
        /// </summary>
        internal QueryArchivService(
            IFieldMapperFactory fieldMapperFactory)
        {
            // The factory is only used to map a selected Feld to its index field name in
            // BuildSearchQuery.
            _fieldMapperFactory = fieldMapperFactory;
        }

        /// <inheritdoc cref="QueryBaseService.EinschraenkungName"/>
        protected override string EinschraenkungName => "bezuege_all";

        /// <inheritdoc cref="QueryBaseService.DocumentIdFieldName"/>
        protected override string DocumentIdFieldName => "archivfileid";

        /// <inheritdoc cref="QueryBaseService.CombinedFields"/>
        protected override IEnumerable<string> CombinedFields => _ocrSearch.Value ? _combinedFields.Append(OcrTextFieldName) : _combinedFields;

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
            // The Gauss decay gives a factor of 1 to documents edited within Offset of now,
            // falling to the Decay value at a distance of Offset plus Scale. With Multiply this
            // factor scales the bool query's score. For example, with a decay of 0.5, a document
            // edited exactly Offset plus Scale ago keeps half the score of an equal match edited
            // now.
            queryDescriptor.FunctionScore(f => f
                                               .BoostMode(FunctionBoostMode.Multiply)
                                               .Functions(fs => fs.Gauss(new DateDecayFunction
                                                                         {
                                                                             Field = EditDateFieldName,
                                                                             Placement = new DecayPlacement<DateMath, Duration>
                                                                             {
                                                                                 Origin = DateMath.Now,
                                                                                 Offset = TimeDecayOffset,
                                                                                 Scale = TimeDecayScale,
                                                                                 Decay = TimeDecay
                                                                             }
                                                                         }))
                                               .Query(q =>
                                                          q.Bool(b =>
                                                                 {
                                                                     // Clauses are collected as deferred descriptor
                                                                     // actions in three lists and handed to
                                                                     // BuildBoolQuery together, so each helper only
                                                                     // appends to a list and the bool structure is
                                                                     // assembled once at the end.
                                                                     var shoulds = new List<Action<QueryDescriptor<TResult>>>();
                                                                     var musts = new List<Action<QueryDescriptor<TResult>>>();
                                                                     var filters = new List<Action<QueryDescriptor<TResult>>>();

                                                                     // This runs before the search clauses are built
                                                                     // because, besides adding filters, it sets the
                                                                     // thread's OCR flag that decides what CombinedFields
                                                                     // returns for this search.
                                                                     TryAddEinschraenkung(searchParameter, filters);
                                                                     TryAddMandant(mandant, filters);

                                                                     // A selected field narrows the search to that one
                                                                     // index field. Without one, the term is matched
                                                                     // against the number fields, as a phrase and across
                                                                     // the combined field list.
                                                                     if (searchParameter.Feld.HasValue)
                                                                     {
                                                                         // The mapper registered for TFeld translates the
                                                                         // Feld value into the index field name used in the
                                                                         // query.
                                                                         var fieldName = _fieldMapperFactory.GetMapper<TFeld>().Name(searchParameter.Feld.Value);
                                                                         // In this branch only musts receives clauses and
                                                                         // shoulds stays empty.
                                                                         musts.AddRange(BuildShouldSingleQuery<TResult>(searchParameter.Suchbegriff, fieldName));
                                                                     }
                                                                     else
                                                                     {
                                                                         AddStopwordsInNumbersMatch(searchParameter.Suchbegriff, musts);

                                                                         AddMultiMatchPhrase(searchParameter.Suchbegriff, musts);

                                                                         // The combined-field clause goes into shoulds. Its
                                                                         // field list includes ocrtext only when the archive
                                                                         // condition asked for OCR search.
                                                                         AddCombinedFields(searchParameter, shoulds);
                                                                     }

                                                                     BuildBoolQuery(b,
                                                                                    searchParameter.Feld.HasValue ? 1 : 0, // Wenn Feld vorhanden nur mindestens ein Treffer in den Mustern ODER wenn kein Feld ausgewählt einen Treffer in den Mustern UND Combined Felder muss passen
                                                                                    musts,
                                                                                    shoulds,
                                                                                    filters);
                                                                 })));
        }

        /// <inheritdoc cref="QueryBaseService.TryAddEinschraenkung"/>
        protected override void TryAddEinschraenkung<TResult, TFeld, TCondition>(
            DtoSearchParameter<TResult, TFeld, TCondition> searchParameter,
            ICollection<Action<QueryDescriptor<TResult>>> filters)
        {
            // The pattern also matches a null Einschraenkung or a condition of another module.
            // Such searches add no archive filters and run without the OCR field.
            if (searchParameter.Einschraenkung is not DtoArchivCondition archivCondition)
            {
                // The reset is needed because the thread-local keeps its value between calls.
                // Without it, an earlier OCR search on this thread would add ocrtext to this
                // search's combined fields.
                SetOcrSearch(false);
                return;
            }

            // A null or empty reference list adds no filter, so the search is then not limited by
            // reference.
            if (archivCondition.Bezuege != null && archivCondition.Bezuege.Any())
            {
                var shoulds = new List<Action<QueryDescriptor<TResult>>>();
                foreach (var bezug in archivCondition.Bezuege)
                {
                    // The hash is computed once per reference and matched against bezugshashes as
                    // a fourth way to find the document.
                    var bezugHash = HashHelper.CreateBezugHash(bezug);

                    // A reference may be stored in the process fields or in either of two numbered
                    // reference slots. Each dictionary passed to BuildMultipleMustLimitationsQuery
                    // groups the kind, number and maintenance kind of one slot, so the three
                    // values are compared within the same slot rather than across slots. The
                    // numeric kinds are converted with ToString to compare as text.
                    shoulds.AddRange(new List<Action<QueryDescriptor<TResult>>>
                                    {
                                        BuildMultipleMustLimitationsQuery<TResult>(
                                                                                   new Dictionary<string, string>
                                                                                   {
                                                                                       {
                                                                                           "hvorgangsart",
                                                                                           bezug.BezugArt.ToString()
                                                                                       },
                                                                                       {
                                                                                           "hvorgangsnr",
                                                                                           bezug.BezugNummer
                                                                                       },
                                                                                       {
                                                                                           "hvorgangsartwartung",
                                                                                           bezug.BezugArtWartung.ToString()
                                                                                       }
                                                                                   }),
                                        BuildMultipleMustLimitationsQuery<TResult>(
                                                                                   new Dictionary<string, string>
                                                                                   {
                                                                                       {
                                                                                           "hbezugsart1",
                                                                                           bezug.BezugArt.ToString()
                                                                                       },
                                                                                       {
                                                                                           "hbezugsnr1",
                                                                                           bezug.BezugNummer
                                                                                       },
                                                                                       {
                                                                                           "hbezugsartwartung1",
                                                                                           bezug.BezugArtWartung.ToString()
                                                                                       }
                                                                                   }),
                                        BuildMultipleMustLimitationsQuery<TResult>(
                                                                                   new Dictionary<string, string>
                                                                                   {
                                                                                       {
                                                                                           "hbezugsart2",
                                                                                           bezug.BezugArt.ToString()
                                                                                       },
                                                                                       {
                                                                                           "hbezugsnr2",
                                                                                           bezug.BezugNummer
                                                                                       },
                                                                                       {
                                                                                           "hbezugsartwartung2",
                                                                                           bezug.BezugArtWartung.ToString()
                                                                                       }
                                                                                   }),
                                        BuildMultipleMustLimitationsQuery<TResult>(
                                                                                   new Dictionary<string, string>
                                                                                   {
                                                                                       {
                                                                                           "bezugshashes",
                                                                                           bezugHash
                                                                                       }
                                                                                   })
                                    });

                    // Address references (BezugArt 4) can also be found by the number alone in
                    // three address number fields.
                    if (bezug.BezugArt == BezugArtAdresse)
                    {
                        shoulds.AddRange(new List<Action<QueryDescriptor<TResult>>>
                                        {
                                            BuildLimitationQuery<TResult>("hadrnrges1", bezug.BezugNummer),
                                            BuildLimitationQuery<TResult>("hadrnrges2", bezug.BezugNummer),
                                            BuildLimitationQuery<TResult>("hadrnrges3", bezug.BezugNummer)
                                        });
                    }
                }

                // All alternatives of all references become one nested bool added as a single
                // filter, so a document passes if it matches any one alternative. For example, two
                // references, one of them an address, give 4 + 4 + 3 = 11 alternatives in shoulds.
                filters.Add(q => q.Bool(b => BuildBoolQuery(b, 1, shoulds)));
            }

            // Folder ids are converted to strings for the limitation. A null or empty list leaves
            // the folders unrestricted.
            if (archivCondition.OrdnerIds != null && archivCondition.OrdnerIds.Any())
            {
                filters.Add(BuildLimitationsQuery<TResult>(OrdnerIdFieldName,
                                                           archivCondition.OrdnerIds.Select(i => i.ToString())));
            }

            if (archivCondition.DokumentTypen != null && archivCondition.DokumentTypen.Any())
            {
                // Document types are upper-cased with the current culture to line up with the
                // upper-cased keyword field they are compared against. A null or empty list adds
                // no filter.
                filters.Add(BuildLimitationsQuery<TResult>(DokumentTypFieldName,
                                                           archivCondition.DokumentTypen.Select(t => t.ToUpper())));
            }

            // The flag is stored after all filters are added. Because it is also written on the
            // early return, every call leaves the thread with the current search's setting.
            SetOcrSearch(archivCondition.OcrSearch);
        }

        /// <summary>
        /// Erweitert, wenn gewünscht, die Combined Search Felder um das OCR Feld.
        /// </summary>
        private void SetOcrSearch(bool ocrSearch)
        {
            // CombinedFields reads this value. When it is true, ocrtext is appended through
            // Enumerable.Append, which yields a new sequence and leaves the shared _combinedFields
            // list unchanged, so searches on other threads keep their own field set.
            _ocrSearch.Value = ocrSearch;
        }
    }
}
