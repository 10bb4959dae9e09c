/*
 * Element type of WartungAnlage.Adresszuordnungen, which points back to that WartungAnlage through
 * Anlage.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungAdresszuordnungenWartungAnlage : WartungAdresszuordnungen
{
    public WartungAnlage Anlage { get; set; } = null!;
}
