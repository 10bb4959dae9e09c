/*
 * Links one interval to one device by id, optionally with the loaded DtoGeraet.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoIntervalleGeraete
    {
        public int Id { get; set; }
        public int IntervallId { get; set; }

        public int GeraeteId { get; set; }
        public DtoGeraet Geraet { get; set; }
    }
}
