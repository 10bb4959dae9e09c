/*
 * Save info for mobile fitter positions; the override adds a JsonConverter so the base-typed
 * payload is read and written through DtoMobilerMonteurPositionJsonConverter under Newtonsoft.
 */
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Serialization;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Result
{
    public class DtoSaveDataInfoPosition<TKey> : DtoSaveDataInfo<TKey, DtoMobilerMonteurPositionBase>
    {
        [JsonConverter(typeof(DtoMobilerMonteurPositionJsonConverter))]
        public override DtoMobilerMonteurPositionBase Payload { get; set; }
    }
}
