/*
 * Records a Benutzer and a Datum against one activity; every field is non-nullable.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowHilfreich
{
    public int Id { get; set; }
    public int AktivitaetenId { get; set; }
    public WflowAktivitaeten Aktivitaet { get; set; }
    public string Benutzer { get; set; }
    public DateTime Datum { get; set; }
}
