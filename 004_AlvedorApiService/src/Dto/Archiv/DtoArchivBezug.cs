/*
 * Archive references: the main Vorgang with kind and number, an optional Anlagenart, two typed
 * main references, three main addresses and further references.
 */
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Die Bezüge eines Archiveintrags zu einem Vorgang: Hauptvorgang, zwei Hauptbezüge, Hauptadressen und weitere Bezüge.
/// </summary>
public class DtoArchivBezug
{
    public Hauptbezugsart HauptVorgangArt { get; set; }

    public string HauptVorgangNummer { get; set; }

    public Anlagenart? HVorgangsArtWartung { get; set; }

    /// <summary>
    /// The Bezug kinds are not nullable, so an unset one holds the enum's zero value.
    /// </summary>
    public Bezugsart HauptBezug1Art { get; set; }

    public string HauptBezug1Nummer { get; set; }

    public Bezugsart HauptBezug2Art { get; set; }

    public string HauptBezug2Nummer { get; set; }

    public string Hauptadresse1 { get; set; }

    public string Hauptadresse2 { get; set; }

    public string Hauptadresse3 { get; set; }

    public IEnumerable<DtoArchivBezugWeitere> WeitereBezuege { get; set; } = Array.Empty<DtoArchivBezugWeitere>();
}
