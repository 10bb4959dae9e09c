/*
 * Aggregated figures for one WartungsInfoArt: the entry count, the Anlagen count, Planstunden as a
 * decimal and the age in days of the oldest Auftrag.
 */
using Alvedor.Api.Service.Enums.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoWartungsInfo
{
    public WartungsInfoArt Art { get; set; }
    public int Anzahl { get; set; }
    public int AnzahlAnlagen { get; set; }
    public decimal Planstunden { get; set; }
    public int TageAeltesterAuftrag { get; set; }
}
