/*
 * Holds one print position: title, numbers, article number, texts, quantity and prices, LV number,
 * unit, the position kind as a string and a NichtDrucken flag.
 */
namespace Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck
{
   public class DtoPosition
   {
      public string? Titel { get; set; }
      public string? Positionsnummer { get; set; }
      public string? Unterpositionsnummer { get; set; }
      public string? Artikelnummer { get; set; }
      public string? Kurztext1 { get; set; }
      public string? Kurztext2 { get; set; }
      public string? Infotext { get; set; }
      public string? Langtext { get; set; }
      /// <summary>
      /// Menge, Einzelpreis and Gesamtpreis are separate values; none is computed from the others
      /// here.
      /// </summary>
      public decimal Menge { get; set; }
      public decimal Einzelpreis { get; set; }
      public decimal Gesamtpreis { get; set; }
      public string? LVNummer { get; set; }
      public string? Einheit { get; set; }
      public string? PosArt { get; set; }
      public bool NichtDrucken { get; set; }
   }
}
