/*
 * Activity document bound to the Aktivitaeten index, carrying identity, owner, status, address,
 * ten text and ten boolean user fields, subject, info entries and process numbers on top of
 * DtoDocument's metadata.
 */
using System;
using System.Text.Json.Serialization;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Model.Dto.Documents;

public class DtoAktivitaet : DtoDocument
{
    /// <summary>
    /// Excluded from JSON, so the index tag is never written to or read from the document body.
    /// </summary>
    [JsonIgnore]
    public override Index Index => Index.Aktivitaeten;

    /// <summary>
    /// Nullable dates stay null when the source omits them.
    /// </summary>
    public DateTime? DatumAenderung { get; set; }
    public DateTime? DatumErfasst { get; set; }

    /// <summary>
    /// AktivitaetenId, Art and Status are plain ints and default to 0 when absent.
    /// </summary>
    public int AktivitaetenId { get; set; }
    public int Art { get; set; }
    public string Eigentuemer { get; set; }
    public int Status { get; set; }
    public string AdrNrGes { get; set; }
    public string Benutzerfeld1 { get; set; }
    public string Benutzerfeld2 { get; set; }
    public string Benutzerfeld3 { get; set; }
    public string Benutzerfeld4 { get; set; }
    public string Benutzerfeld5 { get; set; }
    public string Benutzerfeld6 { get; set; }
    public string Benutzerfeld7 { get; set; }
    public string Benutzerfeld8 { get; set; }
    public string Benutzerfeld9 { get; set; }
    public string Benutzerfeld10 { get; set; }
    /// <summary>
    /// Benutzerfeld11 to Benutzerfeld20 are booleans, unlike the text fields 1 to 10, and default
    /// to false.
    /// </summary>
    public bool Benutzerfeld11 { get; set; }
    public bool Benutzerfeld12 { get; set; }
    public bool Benutzerfeld13 { get; set; }
    public bool Benutzerfeld14 { get; set; }
    public bool Benutzerfeld15 { get; set; }
    public bool Benutzerfeld16 { get; set; }
    public bool Benutzerfeld17 { get; set; }
    public bool Benutzerfeld18 { get; set; }
    public bool Benutzerfeld19 { get; set; }
    public bool Benutzerfeld20 { get; set; }

    public string Betreff { get; set; }
    public string InfoEintraege { get; set; }
    public string Selekt { get; set; }
    public string VorgangsNr { get; set; }
    public string VorgangsNr2 { get; set; }
    /// <summary>
    /// Adressen and Bemerkungen are single strings, not lists.
    /// </summary>
    public string Adressen { get; set; }
    public string Bemerkungen { get; set; }
}
