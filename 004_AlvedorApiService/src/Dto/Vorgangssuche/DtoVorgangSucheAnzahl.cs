/*
 * Reuses the base search criteria unchanged, without the paging fields of DtoVorgangSuche.
 */
namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheAnzahl : DtoVorgangSucheBase
    {
    }
}
