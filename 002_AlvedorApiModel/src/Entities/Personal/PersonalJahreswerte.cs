/*
 * Per-year values for one employee, such as leave, sickness and flexitime balances and leave
 * entitlement, identified by Id.
 */
namespace Alvedor.Api.Model.Entities.Personal;

public class PersonalJahreswerte
{
    public int Id { get; set; }
    /// <summary>
    /// Both JahresZahl and PersonalNr are nullable, so a row can lack its year or employee.
    /// </summary>
    public int? JahresZahl { get; set; }
    public int? PersonalNr { get; set; }
    public Personal Personal { get; set; }
    public double? EBUrlaub { get; set; }
    public double? EBKrank { get; set; }
    public double? EBGleitzeit { get; set; }
    public double? UrlaubsAnspruch { get; set; }
    public double? UrlaubNeu { get; set; }
}
