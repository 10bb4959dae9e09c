/*
 * Describes one Sonderpreis entry for an article on an Anlage, identified by AnlagenNr and
 * Anlagenart. It carries Katalog, two short texts, Mengeneinheit, nullable Bruttopreis and
 * Sonderpreis amounts and an optional GueltigBis date.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoSonderpreis
{
    public int Id { get; set; }
    public string AnlagenNr { get; set; }
    public Anlagenart Anlagenart { get; set; }
    public string Artikelnummer { get; set; }
    public string Katalog { get; set; }
    public string Kurztext1 { get; set; }
    public string Kurztext2 { get; set; }
    public string Mengeneinheit { get; set; }
    public decimal? Bruttopreis { get; set; }
    public decimal? Sonderpreis { get; set; }
    public DateTime? GueltigBis { get; set; }
}
