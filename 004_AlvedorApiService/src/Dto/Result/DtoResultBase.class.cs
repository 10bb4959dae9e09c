/*
 * Root of all result types; Success is fixed once by the subclass constructor.
 */
namespace Alvedor.Api.Service.Dto.Result
{
    public abstract class DtoResultBase
    {
        public bool Success { get; }

        protected DtoResultBase(bool success)
        {
            Success = success;
        }
    }
}
