/*
 * Holds the delivery-note app's settings: the default supplier, where the delivery and commission
 * addresses come from, and an optional activity type id.
 */
using Alvedor.Api.Service.Enums.LieferscheinApp;

namespace Alvedor.Api.Service.Dto.LieferscheinApp;

public class DtoEinstellungen
{
    public string StandardLieferant { get; set; }
    public LieferadresseAusFirmenstamm LieferadresseAusFirmenstamm { get; set; }
    public KommissionsadresseAus KommissionsadresseAus { get; set; }
    public int? AktivitaetenArtIdBeiLieferung { get; set; }
}
