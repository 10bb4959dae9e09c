namespace Alvedor.Api.Service.Dto.MobilerMonteur
{
   public class DtoMobilerMonteurAuftragSyncInfo
   {
      public int MontageauftragId { get; set; }
      /// <summary>
      /// init-only: it can be set only during object initialization, not changed afterwards.
      /// </summary>
      public string MontageauftragNummer { get; init; }

      /// <summary>
      /// Inhalt des Felds Betreff aus dem Auftrag.
      /// </summary>
      public string? Betreff { get; set; }

      public DateTime LetzteAenderung { get; set; }
   }
}
