/*
 * A named Selekt entry that both activities and automatic activities can point at through
 * SelektId. The constructor starts both of its collections empty.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowSelekts
{
    public WflowSelekts()
    {
        Aktivitaeten = new HashSet<WflowAktivitaeten>();
        AutoAktivitaeten = new HashSet<WflowAutoAktivitaeten>();
    }

    public int SelektId { get; set; }
    public string? Selekt { get; set; }

    public ICollection<WflowAktivitaeten> Aktivitaeten { get; set; }
    public ICollection<WflowAutoAktivitaeten> AutoAktivitaeten { get; set; }
}
