/*
 * Article document bound to the Artikel index, holding article numbers, catalogue data,
 * manufacturer data, groups, ten user fields and two short texts.
 */
using System;
using System.Text.Json.Serialization;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Model.Dto.Documents;

public class DtoArtikel : DtoDocument
{
    /// <summary>
    /// Kept out of JSON so the index tag is never serialized.
    /// </summary>
    [JsonIgnore]
    public override Index Index => Index.Artikel;

    /// <summary>
    /// Nullable change date stays null if absent.
    /// </summary>
    public DateTime? Aenddatum { get; set; }
    public string Matchcode { get; set; }
    public string Schluessel { get; set; }
    public string Hauptwarengruppe { get; set; }
    public string Anbindnr { get; set; }
    /// <summary>
    /// Benutzer1 to Benutzer10 appear out of order. The article mapper offers them under one label,
    /// "Benutzerfelder".
    /// </summary>
    public string Benutzer6 { get; set; }
    public string Benutzer5 { get; set; }
    public string Benutzer8 { get; set; }
    public string Alternativnr { get; set; }
    public string Benutzer7 { get; set; }
    public string Herstnummer { get; set; }
    public string Benutzer9 { get; set; }
    public string Bereich { get; set; }
    public string Lieferantenid { get; set; }
    public string Eannr { get; set; }
    public string Benutzer2 { get; set; }
    public string Benutzer10 { get; set; }
    public string Artikelnummer { get; set; }
    public string Warengruppe { get; set; }
    public string Benutzer1 { get; set; }
    public string Benutzer4 { get; set; }
    public string Benutzer3 { get; set; }
    public string Hersttype { get; set; }
    public string Katalogseite { get; set; }
    public string Zolltarifnr { get; set; }
    /// <summary>
    /// Kurztext1 and Kurztext2 are the two texts the mapper shows as "Kurztext 1/2".
    /// </summary>
    public string Kurztext2 { get; set; }
    public string Kurztext1 { get; set; }
    public string Revnummer { get; set; }
}
