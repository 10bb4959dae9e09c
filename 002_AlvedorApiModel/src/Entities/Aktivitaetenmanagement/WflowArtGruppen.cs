/*
 * Links a WflowArten to a WflowGruppen; each row names one of each, and both sides list these
 * rows.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowArtGruppen
{
    public int ArtGruppenId { get; set; }
    public int? ArtId { get; set; }
    public WflowArten? Art { get; set; }
    public int? GruppenId { get; set; }
    public WflowGruppen? Gruppe { get; set; }
}
