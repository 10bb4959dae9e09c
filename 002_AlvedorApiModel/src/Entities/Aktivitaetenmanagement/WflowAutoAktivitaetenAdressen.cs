/*
 * Links an address, given only by the AdrNrGes string with no AdrAdressen object, to an automatic
 * activity, plus an optional remark.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowAutoAktivitaetenAdressen
{
    public int AdressId { get; set; }
    public int? AutoAktivitaetenId { get; set; }
    public WflowAutoAktivitaeten? AutoAktivitaet { get; set; }
    public string? AdrNrGes { get; set; }
    public string? Bemerkung { get; set; }
}
