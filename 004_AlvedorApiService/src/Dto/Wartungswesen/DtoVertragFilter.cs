/*
 * Criteria for selecting Vertrag records. It holds nullable month counts, a BetragVon/BetragBis
 * range, Brennstoffart, Anlagenart, Deckungsbeitrag and VertragSelekt, plus settings for automatic
 * printing.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoVertragFilter
{
    public int? AnzahlMonateLetzteErhoehung { get; set; }
    public int? AnzahlMonateBeginn { get; set; }
    public decimal? BetragVon { get; set; }
    public decimal? BetragBis { get; set; }
    public string Brennstoffart { get; set; }
    public Anlagenart? Anlagenart { get; set; }
    public decimal? Deckungsbeitrag { get; set; }
    public bool AutomatischerDruck { get; set; }
    /// <summary>
    /// Non-nullable, so it is DateTime.MinValue whenever the caller omits it, even when
    /// AutomatischerDruck is false.
    /// </summary>
    public DateTime AutomatischerDruckFaelligkeitBis { get; set; }
    public string VertragSelekt { get; set; }
}
