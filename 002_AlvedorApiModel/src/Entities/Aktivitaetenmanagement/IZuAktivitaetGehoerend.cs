/*
 * Marks entities that reference a single WflowAktivitaeten through a settable property.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public interface IZuAktivitaetGehoerend
{
    WflowAktivitaeten Aktivitaet { get; set; }
}
