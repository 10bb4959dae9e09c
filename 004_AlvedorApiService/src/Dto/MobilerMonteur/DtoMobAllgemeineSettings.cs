/*
 * Holds general settings: four flags, a day count for ArbeitszeitZurueckerfassen and a
 * TextbausteinBeschraenkung string.
 */
namespace Alvedor.Api.Service.Dto.Mobilermonteur
{
   public class DtoMobAllgemeineSettings
   {
      public bool AusgefuehrteArbeitenAlsErsteTextpositionUebertragen { get; set; }
      public bool ArbeitszeitZurueckerfassenErlaubt { get; set; }
      public int ArbeitszeitZurueckerfassenAnzahlTage { get; set; }
      public bool VorabunterschriftZulaessig { get; set; }
      public bool ArbeitErledigtPflicht { get; set; }
      /// <summary>
      /// Starts as an empty string rather than null.
      /// </summary>
      public string TextbausteinBeschraenkung { get; set; } = "";
   }
}
