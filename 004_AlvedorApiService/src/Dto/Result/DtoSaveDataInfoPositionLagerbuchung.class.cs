/*
 * Save info typed to a DtoMontageauftragPositionLager payload; the override adds no behavior of
 * its own.
 */
using Alvedor.Api.Service.Dto.Montageauftrag;

namespace Alvedor.Api.Service.Dto.Result
{
    public class DtoSaveDataInfoPositionLagerbuchung<TKey> : DtoSaveDataInfo<TKey, DtoMontageauftragPositionLager>
    {
        public override DtoMontageauftragPositionLager Payload { get; set; }
    }
}
