/*
 * Spezialsuche hit for an Auftrag position, carrying the Artikelnummer, two short texts and the
 * long text.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;

public class DtoSpezialSucheErgebnisAuftragsposition : DtoSpezialSucheErgebnisBase
{
    public string Artikelnummer { get; set; }
    public string Kurztext1 { get; set; }
    public string Kurztext2 { get; set; }
    public string Langtext { get; set; }
}
