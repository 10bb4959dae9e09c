/*
 * Address assignment whose Anlage navigation refers to a WartungRahmenanlage.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungAdresszuordnungenRahmenanlage : WartungAdresszuordnungen
{
    public WartungRahmenanlage Anlage { get; set; } = null!;
}
