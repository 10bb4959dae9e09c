/*
 * Successful results: the plain one sets Success to true, and the generic one additionally holds a
 * read-only payload assigned once in its constructor.
 */
namespace Alvedor.Api.Service.Dto.Result
{
    public class DtoResultSuccess : DtoResultBase
    {
        public DtoResultSuccess() : base(true)
        {
        }
    }

    public class DtoResultSuccess<TPayload> : DtoResultSuccess
    {
        public DtoResultSuccess(TPayload payload)
        {
            Payload = payload;
        }

        public TPayload Payload { get; }
    }
}
