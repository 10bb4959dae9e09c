/*
 * Pairs one permission with the access level granted for it.
 */
namespace Alvedor.Api.Service.Dto.Recht
{
    public class DtoRecht
    {
        public Recht Recht { get; set; }

        public RechtLevel Level { get; set; }
    }
}
