/*
 * Holds an Id, an optional EbeneId and two non-nullable strings that read null until assigned.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungGeraeteGruppen : INameable
{
    public string AnlagenNummer { get; set; } = null!;
    public int? EbeneId { get; set; }
    public int Id { get; set; }
    public string Bezeichnung { get; set; } = null!;
}
