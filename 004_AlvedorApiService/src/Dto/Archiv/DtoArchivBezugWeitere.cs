using Alvedor.Api.Model.Values.Archiv;

namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Ein weiterer Bezug eines Archiveintrags (z. B. die Mieter-Adresse einer Anlage).
/// </summary>
public class DtoArchivBezugWeitere
{
    /// <summary>
    /// BezugArt tells how BezugNummer is to be read.
    /// </summary>
    public Bezugsart BezugArt { get; set; }

    public string BezugNummer { get; set; }

    public string Bemerkung { get; set; }
}
