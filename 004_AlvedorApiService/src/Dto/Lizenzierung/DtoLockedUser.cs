/*
 * A login abbreviation with a nullable lock flag.
 */
namespace Alvedor.Api.Service.Dto.Lizenzierung;

public class DtoLockedUser
{
    public string Anmeldekuerzel { get; set; }
    public bool? IsLocked { get; set; }
}
