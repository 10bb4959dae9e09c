/*
 * Spezialsuche hit for an Auftrag, with its number and external number, a nullable AnlageDatum,
 * Betreff, Kategorie and an optional RegieHauptStatus, on top of the base Anlage fields.
 */
using Alvedor.Api.Model.Values;
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;

public class DtoSpezialSucheErgebnisAuftrag : DtoSpezialSucheErgebnisBase
{
    public string Auftragsnummer { get; set; }
    public DateTime? AnlageDatum { get; set; }
    public string Betreff { get; set; }
    public string ExterneAuftragsnummer { get; set; }
    public string Kategorie { get; set; }
    public RegieHauptStatus? Status { get; set; }
}
