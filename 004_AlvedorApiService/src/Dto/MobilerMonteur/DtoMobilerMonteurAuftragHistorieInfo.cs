/*
 * Extends the order info with closing data for history entries, all nullable, unlike the required
 * Abschlussart on DtoMobilerMonteurAuftragAbschluss; a second class holds history counts for two
 * weeks, two months and overall.
 */
using Alvedor.Api.Model.Values.Montageauftrag;

namespace Alvedor.Api.Service.Dto.MobilerMonteur
{
   public class DtoMobilerMonteurAuftragHistorieInfo : DtoMobilerMonteurAuftragInfo
   {
      public Abschlussart? AbschlussArt { get; set; }
      public string? AbschlussZusatz { get; set; }
      public string? AusgefuehrteArbeiten { get; set; }
   };

   public class DtoMobilerMonteurAuftragHistorieInfoAnzahl
   {
      public int AnzahlLetzteZweiWochen { get; set; }
      
      public int AnzahlLetzteZweiMonate { get; set; }
      
      public int AnzahlGesamt { get; set; }
   }

}
