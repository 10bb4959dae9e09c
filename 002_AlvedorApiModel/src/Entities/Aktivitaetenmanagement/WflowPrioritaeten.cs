/*
 * A priority level with a numeric Prioritaet, a Bezeichnung and an Icon string. Aktivitaeten,
 * empty after construction, holds activities that refer to it.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowPrioritaeten
{
    public WflowPrioritaeten()
    {
        Aktivitaeten = new HashSet<WflowAktivitaeten>();
    }

    public int PrioritaetenId { get; set; }
    public short? Prioritaet { get; set; }
    public string? Bezeichnung { get; set; }
    public string? Icon { get; set; }

    public ICollection<WflowAktivitaeten> Aktivitaeten { get; set; }
}
