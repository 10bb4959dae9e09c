/*
 * Base for all indexed documents: each subclass names its index through the abstract Index
 * property and shares the version, timestamp, client list, type and edit date.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Model.Dto.Documents;

public abstract class DtoDocument
{
    /// <summary>
    /// JsonIgnore keeps the routing tag out of the document JSON.
    /// </summary>
    [JsonIgnore]
    public abstract Index Index { get; }
    [JsonPropertyName("@version")]
    public string Version { get; set; }
    [JsonPropertyName("@timestamp")]
    public DateTime Timestamp { get; set; }
    public IEnumerable<string> Mandanten { get; set; }
    /// <summary>
    /// Serialized as "type".
    /// </summary>
    [JsonPropertyName("type")]
    public string Typ { get; set; }
    public DateTime Editdate { get; set; }
}
