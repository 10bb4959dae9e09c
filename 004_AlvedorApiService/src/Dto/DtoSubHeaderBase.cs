/*
 * Base class that adds a nullable SubHeader flag, so true, false and unset are all possible.
 */
namespace Alvedor.Api.Service.Dto
{
    public abstract class DtoSubHeaderBase
    {
        public bool? SubHeader { get; set; }
    }
}
