/*
 * Holds one search filter as a type name and its value, both strings.
 */
namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheFilter
    {
        public string Type { get; set; }
        public string Wert { get; set; }
    }
}
