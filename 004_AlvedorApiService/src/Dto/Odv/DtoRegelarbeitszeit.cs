/*
 * Names a working-time model by id; GueltigAb is written to JSON even when null.
 */
using System;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Odv
{
    public class DtoRegelarbeitszeit
    {
        public int RegelAzId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public DateTime? GueltigAb { get; set; }
    }
}
