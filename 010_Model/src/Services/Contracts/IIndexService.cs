using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvedor.ElasticSearch.Library.Model.Dto;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Services.Contracts
{
    /// <summary>
    /// Most members take the Index enum as the alias. Members with a string name address one
    /// concrete index generation instead.
    /// </summary>
    public interface IIndexService
    {
        [Obsolete("Deprecated. Use IsCurrentlyReindexingAsync instead.")]
        Task<bool> IsIndexingAsync<TDocument>(Model.Enums.Index index)
            where TDocument : DtoDocument;

        /// <summary>
        /// Prüft ob ein Reindex-Vorgang abgeschlossen ist (kein laufender Task vorhanden).
        /// Hinweis: Ein abgeschlossener Task bedeutet nicht zwingend erfolgreiche Verarbeitung.
        /// Es muss zusätzlich geprüft werden ob die Indexanzahlen übereinstimmen.
        /// </summary>
        Task<bool> IsPendingReindexCompleteAsync<TDocument>(Model.Enums.Index aliasName) where TDocument : DtoDocument;

        /// <summary>
        /// Prüft ob der in der Datenbank liegende Gesamtindex aktuell noch reindexiert wird.
        /// </summary>
        Task<bool> IsCurrentlyReindexingAsync<TDocument>(Model.Enums.Index aliasName) where TDocument : DtoDocument;

        /// <summary>
        /// This overload counts through the Index enum. The string overload below counts a single
        /// concrete index.
        /// </summary>
        Task<long> CountAsync<TDocument>(Model.Enums.Index index) where TDocument : DtoDocument;

        /// <summary>
        /// Pass a name from CreateIndexAsync or GetIndicesAsync here. Comparing that count with the
        /// alias count is the check that IsPendingReindexCompleteAsync leaves to the caller.
        /// </summary>
        Task<long> CountAsync<TDocument>(string indexName) where TDocument : DtoDocument;

        /// <summary>
        /// Prüft ob Suchability-relevante Indizes älter als die angegebene Zeitspanne sind und entsprechend
        /// vorliegen. Primäre Suchability-relevantge Indizes sind Artikeldaten und Adressen.
        /// </summary>
        Task<bool> IsNonSearchIndexOlderThanAsync<TDocument>(Model.Enums.Index aliasName, TimeSpan olderThan, long minDocumentCount = 1) where TDocument : DtoDocument;

        /// <summary>
        /// Diese Methode liest alle Dokumente in der Datenbank nach dem übergebenen Suchkriterium aus und prüft, ob diese Dokumente
        /// von der Indexierungslogik als valide erkannt werden würden. Ist das nicht der Fall, werden sie als "ungültig" gezählt.
        /// </summary>
        Task<long> CountInvalidDocumentsAsync<TDocument>(Model.Enums.Index aliasName) where TDocument : DtoDocument;

        /// <summary>
        /// GetTemplateV2VersionAsync reads back the version of the template stored here. A null
        /// result there means no template has been put yet.
        /// </summary>
        Task PutTemplateV2Async(Model.Enums.Index index, string templateJson);

        /// <summary>
        /// Liefert die Version des bestehenden Composable Index Templates für den angegebenen Index,
        /// oder <c>null</c> wenn kein Template vorhanden ist.
        /// </summary>
        Task<long?> GetTemplateV2VersionAsync(Model.Enums.Index index);

        /// <summary>
        /// There is no Index parameter, so the caller cannot choose the target index through this
        /// method.
        /// </summary>
        Task IndexDocumentAsync<TDocument>(TDocument document, string id, DateTime editDate, string alvedorDbConnectionString)
            where TDocument : DtoDocument;

        /// <summary>
        /// Ersetzt den Wert eines einzelnen Feldes durch partial update
        /// ohne die restlichen Felder des Dokuments zu überschreiben.
        /// </summary>
        Task UpdateDocumentFieldByIdAsync<TDocument>(Model.Enums.Index index, string documentId, string fieldName, object value) where TDocument : DtoDocument;

        /// <summary>
        /// Setzt für mehrere Dokumente (nach ID) ein Feld auf einen neuen Wert.
        /// </summary>
        Task UpdateDocumentFieldByIdsAsync<TDocument>(Model.Enums.Index index, IEnumerable<string> documentIds, string fieldName, object value) where TDocument : DtoDocument;

        /// <summary>
        /// Entfernt einen bestimmten Wert aus einem Array-Feld bei mehreren Dokumenten (Bulk-Update).
        /// Gibt die Anzahl betroffener Dokumente zurück. Bei 0 wurden keine Dokumente gefunden oder geändert.
        /// </summary>
        Task<long> UpdateDocumentsRemoveValueFromArrayFieldAsync<TDocument>(Model.Enums.Index index, string fieldName, object value) where TDocument : DtoDocument;

        /// <summary>
        /// Löscht ein Dokument aus dem Index.
        /// Wirft eine Exception wenn das Dokument nicht gefunden wird.
        /// </summary>
        Task DeleteDocumentByIdAsync<TDocument>(Model.Enums.Index index, string documentId) where TDocument : DtoDocument;

        /// <summary>
        /// Löscht Dokumente anhand eines einfachen Terms-Filters und gibt die Anzahl gelöschter Dokumente zurück.
        /// Bei 0 wurden keine Dokumente gefunden.
        /// Wirft eine Exception wenn die Anzahl gefundener Dokumente und gelöschter Dokumente nicht übereinstimmt.
        /// </summary>
        Task<long> DeleteDocumentsByConditionAsync<TDocument>(Model.Enums.Index index, KeyValuePair<string, string> condition) where TDocument : DtoDocument;

        /// <summary>
        /// Erstellt anhand des Settings- und Mapping-TemplateFactory-Output einen neuen
        /// Elasticsearch-Index. Gibt den Indexnamen zurück wenn er erfolgreich angelegt wurde,
        /// oder wirft eine ApplicationException im Falle eines Fehlers.
        /// Sollte ein Index mit dem Namen bereits vorliegen, wird die gesamte Indexdefinition inkl. aller enthaltener
        /// Dokumente gelöscht und im Anschluss neu angelegt.
        /// </summary>
        Task<string> CreateIndexAsync(Model.Enums.Index index);

        /// <summary>
        /// Prüft ob Alias vorhanden ist. Wenn nicht, wird einer erzeugt. Wenn ja, wird geprüft ob der Name des vorhandenen Index dem
        /// des aktuell zu erstellenden entspricht. Nur wenn die Indexnamen nicht übereinstimmen, wird der Alias für den aktuell neuen Index erzeugt.
        /// Diese Funktion ist wichtig, um die Abfragezeiten nicht zu erhöhen. Die Suchfunktion kann relativ einfach auf die mit dem alias zu überreichende
        /// indexNamen umgelenkt werden.
        /// </summary>
        Task<string> CreateOrUpdateAliasAsync(Model.Enums.Index aliasName);

        /// <summary>
        /// Löschen veralteter Indizes beim Datenabgleich unter Beibehaltung der letzten beiden Generationen (default).
        /// </summary>
        Task DeleteObsoleteIndicesAsync(Model.Enums.Index aliasName, int retainCount = 2);

        /// <summary>
        /// The interval is passed as a string rather than a TimeSpan.
        /// </summary>
        Task SetRefreshIntervallAsync(Model.Enums.Index aliasName, string refreshIntervall);

        /// <summary>
        /// The parameter is an alias, but the result lists concrete indices.
        /// DeleteObsoleteIndicesAsync with retainCount 2 keeps the two newest of them.
        /// </summary>
        Task<IEnumerable<DtoIndex>> GetIndicesAsync(Model.Enums.Index aliasName);

        /// <summary>
        /// This takes a concrete index name, not an alias, so it removes exactly one generation.
        /// </summary>
        Task DeleteIndexAsync(string indexName);
    }
}
