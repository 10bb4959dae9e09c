/*
 * Joins an activity to an automatic activity under a string key; each id sits beside the object it
 * refers to.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowAktivitaetenToAutoAktivitaeten
{
    public string? AktivitaetenToAutoAktivitaetenKey { get; set; }
    public int? AktivitaetenId { get; set; }
    public WflowAktivitaeten? Aktivitaet { get; set; }
    public int? AutoAktivitaetenId { get; set; }
    public WflowAutoAktivitaeten? AutoAktivitaet { get; set; }
}
