/*
 * Spezialsuche hit for a Geraet, with its own Id, EbeneBezeichnung, Bauteil, Hersteller,
 * Fuehrungsartikel and optional Baujahr, plus the base Anlage fields.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;

public class DtoSpezialSucheErgebnisGeraet : DtoSpezialSucheErgebnisBase
{
    public int Id { get; set; }

    public string EbeneBezeichnung { get; set; }
    public string Bauteil { get; set; }
    public string Hersteller { get; set; }
    public string Fuehrungsartikel { get; set; }
    public int? Baujahr { get; set; }
}
