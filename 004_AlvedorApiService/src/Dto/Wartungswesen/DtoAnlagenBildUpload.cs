/*
 * Image record that carries the raw bytes, used for sending image content.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoAnlagenBildUpload : DtoAnlagenBildBase
    {
        public byte[] Bild { get; set; }
    }
}
