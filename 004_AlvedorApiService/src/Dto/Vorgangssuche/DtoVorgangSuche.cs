/*
 * Adds paging to the base search criteria; Count starts at 10 and Offset at 0.
 */
namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSuche : DtoVorgangSucheBase
    {
        public int Offset { get; set; }
        public int Count { get; set; } = 10;
    }
}
