/*
 * Pairs a client-side key with a payload; Payload is virtual so subtypes can attach serialization
 * attributes.
 */
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Result
{
    public class DtoSaveDataInfo<TKey, TPayload> where TPayload : class
    {
        public TKey ClientKey { get; set; }

        public virtual TPayload Payload { get; set; }
    }
}
