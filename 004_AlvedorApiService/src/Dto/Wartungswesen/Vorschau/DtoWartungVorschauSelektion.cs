/*
 * Selection for the Wartung preview. It holds a required AuswertungVon to AuswertungBis range,
 * whose dates default to DateTime.MinValue when omitted, and optional filters for Abteilung,
 * Selekt, Brennstoffart, Rechnung Kuerzel and MonteurName.
 */
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen.Vorschau;

public class DtoWartungVorschauSelektion
{
    public DateTime AuswertungVon { get; set; }
    public DateTime AuswertungBis { get; set; }
    public int? AbteilungNr { get; set; }
    public string Selekt { get; set; }
    public string Brennstoffart { get; set; }
    public string AdresskuerzelRechnung { get; set; }
    public string MonteurName { get; set; }
}
