/*
 * A log entry kind: an optional Id plus its Art text.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoLogbuchArt
    {
        public int? Id { get; set; }
        public string Art { get; set; }
    }
}
