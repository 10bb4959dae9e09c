/*
 * Holds an order count with an optional sum of Planstunden.
 */
namespace Alvedor.Api.Service.Dto.MobilerMonteur
{
   public class DtoAuftragvorratSumme
   {
      public int AnzahlAuftraege { get; set; }
      public decimal? SummePlanstunden { get; set; }
   }
}
