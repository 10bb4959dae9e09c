/*
 * Adds an optional TerminText string to the base Termin fields.
 */
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck
{
   public class DtoMontageauftragTermin : DtoTerminBase
   {
      public string? TerminText { get; set; }
   }
}
