/*
 * Hit count per category name; unlike the other hit types, it does not extend the base class.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;

public class DtoSpezialSucheErgebnisKategorie
{
    public string Name { get; set; }
    public int Anzahl { get; set; }
}
