/*
 * Carries the Abschlussart of an order with optional texts and, for a follow-up order, a remark
 * and planned hours.
 */
using Alvedor.Api.Model.Values.Montageauftrag;

namespace Alvedor.Api.Service.Dto.MobilerMonteur;

public class DtoMobilerMonteurAuftragAbschluss
{
   public Abschlussart AbschlussArt { get; set; }
   public string? AbschlussZusatz { get; set; }
   public string? AusgefuehrteArbeiten { get; set; }

   public string? FolgeauftragBemerkung { get; set; }
   public decimal? FolgeauftragPlanstunden { get; set; }
   public string? InterneBemerkung { get; set; }
}
