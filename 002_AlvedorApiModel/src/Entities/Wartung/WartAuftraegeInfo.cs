/*
 * Plain data holder for one row keyed by the string InfoId, with optional AuftragsNr, InfoType and
 * Info strings.
 */
namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartAuftraegeInfo
{
    public string InfoId { get; set; } = null!;

    public string? AuftragsNr { get; set; }

    public string? InfoType { get; set; }

    public string? Info { get; set; }

    public WartAuftraegeInfo()
    {
    }

}
