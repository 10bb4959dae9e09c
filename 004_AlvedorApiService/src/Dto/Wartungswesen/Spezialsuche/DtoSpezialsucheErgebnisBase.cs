/*
 * Common fields of the Spezialsuche hits: the Anlagenart and number of the Anlage that each
 * derived hit belongs to.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;

public class DtoSpezialSucheErgebnisBase
{
    public Anlagenart AnlageArt { get; set; }
    public string AnlageNummer { get; set; }
}
