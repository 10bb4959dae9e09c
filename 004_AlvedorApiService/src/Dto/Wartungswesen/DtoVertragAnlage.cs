/*
 * Adds flattened Anlage fields to DtoVertrag, so a single object carries a Vertrag together with
 * its Anlage. These fields are Selekt, Bezeichnung, the Anlage and Rechnung address Kuerzel,
 * Standort, Rufnahme and Brennstoffart.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoVertragAnlage : DtoVertrag
{
    // Anlage
    public string AnlagenSelekt { get; set; }
    public string AnlagenBezeichnung { get; set; }
    public string AnlagenAdresseAnlageKuerzel { get; set; }
    public string AnlagenAdresseRechnungKuerzel { get; set; }
    public string AnlagenStandort { get; set; }
    public string AnlagenRufnahme { get; set; }
    public string AnlagenBrennstoffart { get; set; }
}
