/*
 * Image row belonging to a WartungAnlage; WartungAnlage.Bilder holds these.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungAnlagenBild : AnlagenBild
{
    public virtual WartungAnlage WartungAnlage { get; set; } = null!;
}
