/*
 * Basic user record. Aktiv and EigeneRechte are nullable bools, so null is a third state distinct
 * from false.
 */
namespace Alvedor.Api.Service.Dto.Benutzer;

public class DtoBenutzer
{
    public int Id { get; set; }
    public string Anmeldekuerzel { get; set; }
    public string Vorname { get; set; }
    public string Nachname { get; set; }
    public bool? Aktiv { get; set; }
    public bool? EigeneRechte { get; set; }
}
