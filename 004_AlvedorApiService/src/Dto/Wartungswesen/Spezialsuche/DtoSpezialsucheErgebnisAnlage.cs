/*
 * Spezialsuche hit for an Anlage, adding Eigentuemer and Rechnung address Kuerzel and a
 * Bezeichnung to the base Anlage fields.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;

public class DtoSpezialSucheErgebnisAnlage : DtoSpezialSucheErgebnisBase
{
    public string AdresseEigentuemerKuerzel { get; set; }
    public string AdresseRechnungKuerzel { get; set; }
    public string Bezeichnung { get; set; }
}
