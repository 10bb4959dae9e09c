/*
 * Save result pairing a client key and payload with a success or failure result; the new Payload
 * hides the virtual base property, so access through DtoSaveDataInfo reads a separate value.
 */
namespace Alvedor.Api.Service.Dto.Result
{
    public class DtoDataSavedResult<TKey, TPayload> : DtoSaveDataInfo<TKey, TPayload> where TPayload: class
    {
        public DtoDataSavedResult(DtoResultBase result)
        {
            Result = result;
        }

        public new TPayload Payload { get; set; }
        public DtoResultBase Result { get; }
    }
}
