/*
 * Place DTO whose OrtId defaults to -1 and is exposed as a long through IMinusOneToNull, cast back
 * to int on set.
 */
using Alvedor.Api.Service.Serialization;

namespace Alvedor.Api.Service.Dto.Adressen
{
    public class DtoOrt : IMinusOneToNull
    {
        public string? Land { get; set; }

        public string? Plz { get; set; }

        public string Ort { get; set; }

        public int OrtId { get; set; } = -1;

        long IMinusOneToNull.Id { get => OrtId; set => OrtId = (int)value; }
    }
}
