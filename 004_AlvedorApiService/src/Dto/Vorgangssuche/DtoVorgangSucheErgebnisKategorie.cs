/*
 * Pairs a result category name with its number of hits.
 */
namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisKategorie
    {
        public string Name { get; set; }
        public int Anzahl { get; set; }
    }
}
