/*
 * Adds to DtoImportInfo every header field of a new archive entry: one main procedure and two main
 * references, each given as a kind plus a number, three addresses, the folder, the texts and five
 * user fields, followed by the free references.
 */
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Azure;

namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Eine über Azure übergebene Datei, die als neuer Archiveintrag mit ihren Bezügen angelegt wird.
/// </summary>
public class DtoImportInfoArchiv : DtoImportInfo
{
    public Hauptbezugsart? HauptVorgangArt { get; set; }
    public string HauptVorgangNummer { get; set; }
    public Bezugsart? HauptBezug1Art { get; set; }
    public string HauptBezug1Nummer { get; set; }
    public Bezugsart? HauptBezug2Art { get; set; }
    public string HauptBezug2Nummer { get; set; }
    public string Hauptadresse1 { get; set; }
    public string Hauptadresse2 { get; set; }
    public string Hauptadresse3 { get; set; }
    /// <summary>
    /// A plain int, so an import that omits the folder carries 0.
    /// </summary>
    public int OrdnerId { get; set; }
    public string Betreff { get; set; }
    public string Bemerkung { get; set; }
    public string Dokumententyp { get; set; }
    public string Benutzerfeld1 { get; set; }
    public string Benutzerfeld2 { get; set; }
    public string Benutzerfeld3 { get; set; }
    public string Benutzerfeld4 { get; set; }
    public string Benutzerfeld5 { get; set; }
    /// <summary>
    /// The four free-reference sequences default to empty, so an import without free references can
    /// leave them all out.
    /// </summary>
    public IEnumerable<Bezugsart> FreieBezugArten { get; set; } = [];
    public IEnumerable<string> FreieBezugNummern { get; set; } = [];
    public IEnumerable<string> FreieBemerkungen { get; set; } = [];
    public IEnumerable<Anlagenart> FreieBezugArtWartung { get; set; } = [];
    /// <summary>
    /// The three maintenance kinds default to Anlagenart.nichts when they are not set.
    /// </summary>
    public Anlagenart HVorgangsArtWartung { get; set; } = Anlagenart.nichts;
    public Anlagenart HBezugsArtWartung1 { get; set; } = Anlagenart.nichts;
    public Anlagenart HBezugsArtWartung2 { get; set; } = Anlagenart.nichts;
}
