/*
 * Holds one work-time entry for printing: the date, the person, optional Von and Bis times, an
 * activity, a Lohnart code with its optional label, and a remark.
 */
namespace Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck
{
   public class DtoArbeitszeit
   {
      public DateTime Datum { get; set; }
      public int PersonalNr { get; set; }
      public string PersonalName { get; set; }
      public TimeSpan? Von { get; set; }
      public TimeSpan? Bis { get; set; }
      public string? Taetigkeit { get; set; }
      public int Lohnart { get; set; }
      public string? LohnartBezeichnung { get; set; }
      public string? Bemerkung { get; set; }
   }
}
