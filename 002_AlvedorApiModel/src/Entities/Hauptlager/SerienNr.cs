/*
 * Holds one serial number with its references, texts, status, audit fields and five free fields,
 * plus the SerienNrLog entries recorded for it.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;
public partial class SerienNr
{
    public SerienNr()
    {
        // Starts empty so a new serial number can collect log entries without a null check.
        SerienNrLogs = new HashSet<SerienNrLog>();
    }

    public int Is { get; set; }
    public string? BezugsNr { get; set; }
    public string? HauptBezugsNr { get; set; }
    /// <summary>
    /// BezugsId is short? here but string? in SerienNrLog, so matching the two needs a conversion.
    /// </summary>
    public short? BezugsId { get; set; }
    public string? SerienNummer { get; set; }
    public string? SerienNummerIdent { get; set; }
    public string? Artikeltext { get; set; }
    public string? Langtext { get; set; }
    public short? SNBestandStatus { get; set; }
    public DateTime? AnlageAm { get; set; }
    public string? AnlageDurch { get; set; }
    public DateTime? AenderungAm { get; set; }
    public string? AenderungDurch { get; set; }
    public string? Bemerkung { get; set; }
    public string? BenutzDefFeld1 { get; set; }
    public string? BenutzDefFeld2 { get; set; }
    public string? BenutzDefFeld3 { get; set; }
    public string? BenutzDefFeld4 { get; set; }
    public string? BenutzDefFeld5 { get; set; }
    
    public ICollection<SerienNrLog> SerienNrLogs { get; set; }
}
