/*
 * Names a group with an optional remark; ArtGruppen, started empty in the constructor, lists the
 * WflowArtGruppen rows that tie activity types to it.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowGruppen
{
    public WflowGruppen()
    {
        ArtGruppen = new HashSet<WflowArtGruppen>();
    }

    public int GruppenId { get; set; }
    public string Gruppe { get; set; }
    public string? Bemerkung { get; set; }

    public ICollection<WflowArtGruppen> ArtGruppen { get; set; }
}
