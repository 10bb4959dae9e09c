/*
 * Aufmaß record tied to one Montageauftrag through MontJournId and its navigation.
 */
namespace Alvedor.Api.Model.Entities.Montageauftragsjournal;

public class MontJournAufmass
{
    public int Id { get; set; }
    public int MontJournId { get; set; }
    public MontJourn MontJourn { get; set; }
}
