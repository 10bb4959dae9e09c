/*
 * Holds one free reference of an archive entry; BezugsArtWartung is not nullable, so an unset
 * value is the enum's default.
 */
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>Ein weiterer (freier) Bezug eines Archiveintrags.</summary>
public class DtoArchivRelation
{
    public Bezugsart? BezugsArt { get; set; }
    public string BezugsNr { get; set; }
    public string BezugsBemerkung { get; set; }
    public Anlagenart BezugsArtWartung { get; set; }
}
