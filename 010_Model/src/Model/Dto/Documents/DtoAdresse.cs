/*
 * Address document bound to the Adressen index through its Index override, adding name, postal,
 * contact, selection, user-field and banking data to DtoDocument's shared metadata.
 */
using System;
using System.Text.Json.Serialization;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Model.Dto.Documents;

public class DtoAdresse : DtoDocument
{
    /// <summary>
    /// JsonIgnore keeps the fixed index tag out of the JSON, both when writing and when reading.
    /// </summary>
    [JsonIgnore]
    public override Index Index => Index.Adressen;

    /// <summary>
    /// Nullable, so a missing change or capture date stays null rather than DateTime.MinValue.
    /// </summary>
    public DateTime? DatumAenderung { get; set; }
    public DateTime? DatumErfasst { get; set; }

    public string AdrNrGes { get; set; }
    public string Name { get; set; }
    public string Vorname { get; set; }
    public string Zusatz { get; set; }
    public string Anrede { get; set; }
    public string Strasse { get; set; }
    public string Plz { get; set; }
    public string Ort { get; set; }
    public string Land { get; set; }
    /// <summary>
    /// Kontakte is the field the address mapper labels as phone numbers and e-mail addresses. The
    /// following Kontakte_ properties hold the contacts' names, remarks and user fields as separate
    /// strings.
    /// </summary>
    public string Kontakte { get; set; }
    public string Kontakte_Namen { get; set; }
    public string Kontakte_Bemerkungen { get; set; }
    public string Kontakte_Benutzerfelder { get; set; }
    public string Hinweis { get; set; }
    public string Selekt1 { get; set; }
    public string Selekt2 { get; set; }
    public string SperrvermerkText { get; set; }
    public string InfoText { get; set; }
    public string Rechnungsmail { get; set; }
    public string Benutzerfeld1 { get; set; }
    public string Benutzerfeld2 { get; set; }
    public string Benutzerfeld3 { get; set; }
    public string Benutzerfeld4 { get; set; }
    public string Benutzerfeld5 { get; set; }

    /// <summary>
    /// DebitKreditNr and AbteilungsNr are not nullable, so absent values read as 0.
    /// </summary>
    public decimal DebitKreditNr { get; set; }
    public int AbteilungsNr { get; set; }
    public string KSt { get; set; }
    public string UmsatzsteuerId { get; set; }
    public string EigeneKundenNr { get; set; }
    public string KtoNr { get; set; }
    public string Iban { get; set; }
    public string Bic { get; set; }
    public string Blz { get; set; }
    public string Bank { get; set; }
}
