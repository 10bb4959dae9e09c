/*
 * Pairs a right with the access level granted for it.
 */
namespace Alvedor.Api.Shared.Dto.Recht;

public class DtoRecht
{
    public Recht Recht { get; set; }

    public RechtLevel Level { get; set; }
}
