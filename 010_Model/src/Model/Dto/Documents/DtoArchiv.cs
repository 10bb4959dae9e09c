/*
 * Archive document bound to the Archiv index, describing one archived file by its file, header and
 * revision ids, folder, main addresses, process and references, user fields, flags, authors and
 * file name data.
 */
using System;
using System.Text.Json.Serialization;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Model.Dto.Documents;

public class DtoArchiv : DtoDocument
{
    /// <summary>
    /// JsonIgnore keeps the fixed index tag out of serialized and deserialized JSON.
    /// </summary>
    [JsonIgnore]
    public override Index Index => Index.Archiv;
    /// <summary>
    /// Nullable change and creation dates stay null if absent.
    /// </summary>
    public DateTime? GeaendertAm { get; set; }
    public DateTime? ErstelltAm { get; set; }
    /// <summary>
    /// The three ids, StrukturFix and OrdnerId are non-nullable ints, so missing values read as 0.
    /// </summary>
    public int ArchivFileId { get; set; }
    public int ArchivHeaderId { get; set; }
    public int ArchivFilesRevisionId { get; set; }
    public int StrukturFix { get; set; }
    public int OrdnerId { get; set; }
    public string HAdrNrGes1 { get; set; }
    public string HAdrNrGes2 { get; set; }
    public string HAdrNrGes3 { get; set; }
    public string HVorgangsNr { get; set; }
    /// <summary>
    /// Each main reference is stored as number, kind and maintenance kind in separate fields, the
    /// same three parts that DtoArchivConditionBezug carries and HashHelper joins.
    /// </summary>
    public string HBezugsNr1 { get; set; }
    public string HBezugsNr2 { get; set; }
    public string Benutzerfeld1 { get; set; }
    public string Benutzerfeld2 { get; set; }
    public string Benutzerfeld3 { get; set; }
    public string Benutzerfeld4 { get; set; }
    public string Benutzerfeld5 { get; set; }
    public string Betreff { get; set; }
    public string Bemerkung { get; set; }
    public string DokumentTyp { get; set; }
    /// <summary>
    /// Bezuege and BezugsBemerkungen are single strings, not collections.
    /// </summary>
    public string Bezuege { get; set; }
    public string BezugsBemerkungen { get; set; }
    public int HVorgangsArt { get; set; }
    public int HBezugsArt1 { get; set; }
    public int HBezugsArt2 { get; set; }
    public int HBezugsArtWartung1 { get; set; }
    public int HBezugsArtWartung2 { get; set; }
    public int HVorgangsArtWartung { get; set; }
    /// <summary>
    /// These flags default to false when absent from the JSON.
    /// </summary>
    public bool Indiziert { get; set; }
    public bool Privat { get; set; }
    public bool ManuellArchiviert { get; set; }
    public bool Geloescht { get; set; }
    public string ErstelltVon { get; set; }
    public string GeaendertVon { get; set; }
    public string Dateiendung { get; set; }
    public string Dateiname { get; set; }
    public string Kategorie { get; set; }
}
