/*
 * Print parameters: a MehrereVertraege flag with Selekt and NaechsteErhoehung values for the
 * several-contract case, a single VertragNummer and the Empfaenger address choice.
 */
using Alvedor.Api.Service.Enums.Wartungswesen.VertragDruck;
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen.VertragDruck;

public class DtoVertragDruckParams
{
    public bool MehrereVertraege { get; set; }
    public string MehrereSelekt { get; set; }
    public DateTime? MehrereNaechsteErhoehung { get; set; }
    public string VertragNummer { get; set; }
    public Empfaenger AdresseEmpfaenger { get; set; }
}
