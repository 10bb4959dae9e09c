/*
 * Holds one order change: old and new Termin bounds, audit user and date fields, sync state and
 * the mobile side's accept decision with a remark.
 */
using Alvedor.Api.Service.Enums.Montageauftrag;

namespace Alvedor.Api.Service.Dto.MobilerMonteur
{
   public class DtoMobilerMonteurAuftragAenderung
   {
      public int AutoId { get; set; }
      public int? TerminId { get; set; }
      public string? CreateUser { get; set; }
      public DateTime? CreateDate { get; set; }
      public string? EditUser { get; set; }
      public DateTime? EditDate { get; set; }
      /// <summary>
      /// The Alt and Neu pairs keep both the previous and the new Termin range, and each bound is
      /// nullable.
      /// </summary>
      public DateTime? TerminVonAlt { get; set; }
      public DateTime? TerminBisAlt { get; set; }
      public DateTime? TerminVonNeu { get; set; }
      public DateTime? TerminBisNeu { get; set; }
      public string? Beschreibung { get; set; }
      public bool MmSync { get; set; }
      public DateTime? MmSyncAm { get; set; }
      public ActionKey? ActionKey { get; set; }
      public int? MontJournId { get; set; }
      public int? Hauptmonteur { get; set; }
      
      /// <summary>
      /// Nullable, so null stays distinct from an explicit true or false.
      /// </summary>
      public bool? MmAenderungAkzeptiert{get;set;}
      public string? MmAenderungBemerkung{get;set;}
   }
}
