/*
 * Attaches one text key to an interval; Id stays null until assigned.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoIntervallInfotext
    {
        public int? Id { get; set; } 
        public int IntervallId { get; set; }
        public string TextKey { get; set; }
    }
}
