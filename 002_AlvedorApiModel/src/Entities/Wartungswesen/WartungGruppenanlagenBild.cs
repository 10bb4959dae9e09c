/*
 * Image row whose WartungGruppenanlage navigation refers to its owning group entry.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungGruppenanlagenBild : AnlagenBild
{
    public virtual WartungGruppenanlage WartungGruppenanlage { get; set; } = null!;
}
