/*
 * Address assignment whose Anlage navigation refers to a WartungGruppenanlage.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungAdresszuordnungenGruppenanlage : WartungAdresszuordnungen
{
    public WartungGruppenanlage Anlage { get; set; } = null!;
}
