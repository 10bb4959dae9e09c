/*
 * Failed result carrying an error message; Success is always false here.
 */
namespace Alvedor.Api.Service.Dto.Result
{
    public class DtoResultFailure : DtoResultBase
    {
        public string ErrorMessage { get; }

        public DtoResultFailure(string errorMessage) : base(false)
        {
            ErrorMessage = errorMessage;
        }
    }
}
