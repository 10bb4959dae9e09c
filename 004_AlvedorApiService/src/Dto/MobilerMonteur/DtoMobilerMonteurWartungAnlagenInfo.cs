/*
 * Collects one plant's number, type, contracts, devices and measurements plus an optional
 * NaechsterEinsatzInfo text; Anlagenart defaults to Unbekannt, and the three collections start as
 * empty sets and are never null unless set so.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Dto.MobilerMonteur;

public class DtoMobilerMonteurWartungAnlagenInfo
{
   public string Anlagennummer { get; set; }
   public Anlagenart Anlagenart { get; set; } = Anlagenart.Unbekannt;
   public IEnumerable<DtoVertrag> Vertraege { get; set; } = new HashSet<DtoVertrag>();
   public IEnumerable<DtoGeraet> Geraete { get; set; } = new HashSet<DtoGeraet>();
   public IEnumerable<DtoMessdaten> Messdaten { get; set; } = new HashSet<DtoMessdaten>();
   public string? NaechsterEinsatzInfo { get; set; }
}
