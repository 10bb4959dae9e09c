/*
 * Contact DTO that adds a remark, a type and a contact-person id, and exposes KontaktId as the
 * IMinusOneToNull id.
 */
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Serialization;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.Adressen
{
    public class DtoKontakt : DtoKontaktBase, IMinusOneToNull
    {
        public string? Bemerkung { get; set; }

        public KontaktartTyp? KontaktartTyp { get; set; }

        /// <summary>
        /// The long is cast to int, so an id outside the int range loses its high bits.
        /// </summary>
        long IMinusOneToNull.Id { get => KontaktId; set => KontaktId = (int) value; }

        [JsonConverter(typeof(MinusOneToNullJsonConverter))]
        public long? AnsprechpartnerId { get; set; } = -1;

    }
}
