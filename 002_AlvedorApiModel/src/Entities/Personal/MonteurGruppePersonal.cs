/*
 * One member row joining a MonteurGruppe to an employee number.
 */
namespace Alvedor.Api.Model.Entities.Personal;

public class MonteurGruppePersonal
{
    public int Id { get; set; }

    public MonteurGruppe MonteurGruppe { get; set; }

    public int? MonteurGruppeId { get; set; }

    /// <summary>
    /// Only the number is held here, with no Personal object reference.
    /// </summary>
    public int PersonalNr { get; set; }
}
