/*
 * Links a Haupt activity to an Unter activity under a string key; both ids are non-nullable and
 * sit beside their objects.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowUnterAktivitaeten
{
    public string UnterAktivitaetenKey { get; set; }
    public int HauptAktivitaetenId { get; set; }
    public WflowAktivitaeten HauptAktivitaet { get; set; }
    public int UnterAktivitaetenId { get; set; }
    public WflowAktivitaeten UnterAktivitaet { get; set; }
}
