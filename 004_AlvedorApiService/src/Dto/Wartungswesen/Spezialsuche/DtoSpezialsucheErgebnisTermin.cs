/*
 * Spezialsuche hit for a Termin: optional MonatKalenderwoche and TerminDatum, Wartungsjahr,
 * Interval and Monteur, on top of the base Anlage fields.
 */
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;

public class DtoSpezialSucheErgebnisTermin : DtoSpezialSucheErgebnisBase
{
    public int? MonatKalenderwoche { get; set; }
    public int Wartungsjahr { get; set; }
    public int Interval { get; set; }
    public DateTime? TerminDatum { get; set; }
    public string Monteur { get; set; }
}
