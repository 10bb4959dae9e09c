/*
 * Start-up data for the delivery-note app: the default supplier, a service availability flag and
 * an optional activity type id.
 */
namespace Alvedor.Api.Service.Dto.LieferscheinApp;

public class DtoLieferscheinAppSetup
{
    public string StandardLieferant { get; set; }
    public bool IsBnNetLieferscheinVerarbeitungServiceAlive { get; set; }   
    public int? AktivitaetenArtIdBeiLieferung { get; set; }
}
