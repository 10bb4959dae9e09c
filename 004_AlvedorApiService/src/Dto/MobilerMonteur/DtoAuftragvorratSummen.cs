/*
 * Groups two DtoAuftragvorratSumme totals, one for ZugeordneteAuftraege and one for
 * NichtZugeordneteAuftraege.
 */
namespace Alvedor.Api.Service.Dto.MobilerMonteur
{
   public class DtoAuftragvorratSummen
   {
      public DtoAuftragvorratSumme ZugeordneteAuftraege { get; set; }
      public DtoAuftragvorratSumme NichtZugeordneteAuftraege { get; set; }
   }
}
