/*
 * Holds one text entry on an activity: the Info text, an InfoUser, an InfoArt kind, its own
 * InfoDatum, and separate capture and change stamps. Like WflowAdressen, it implements
 * IZuAktivitaetGehoerend and points back through AktivitaetenId and Aktivitaet.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowInfos : IZuAktivitaetGehoerend
{
    public int InfoId { get; set; }
    public int? AktivitaetenId { get; set; }
    public WflowAktivitaeten? Aktivitaet { get; set; }
    public string? Info { get; set; }
    public string? InfoUser { get; set; }
    public InfoArt? InfoArt { get; set; }
    public DateTime? DatumErfasst { get; set; }
    public string? UserErfasst { get; set; }
    public DateTime? DatumAenderung { get; set; }
    public string? UserAenderung { get; set; }
    public DateTime? InfoDatum { get; set; }
}
