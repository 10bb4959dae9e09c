/*
 * Describes one account user, including a password string. Id and IsLockedOut are nullable, while
 * FreigabeDelegieren reads false when unset.
 */
namespace Alvedor.Api.Service.Dto.Infocenter;

public class DtoInfocenterUser
{
    public int? Id { get; set; }
    public string Username { get; set; }
    public string Passwort { get; set; }
    public bool? IsLockedOut { get; set; }
    public string Anmeldekuerzel { get; set; }
    public string Email { get; set; }
    public string EigeneAlvedorBoxAdresse { get; set; }
    public bool FreigabeDelegieren { get; set; }
    public string FirmenAccount { get; set; }
}
