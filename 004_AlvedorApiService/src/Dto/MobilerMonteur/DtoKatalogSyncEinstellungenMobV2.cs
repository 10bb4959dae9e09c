/*
 * Holds catalog sync options as two flags, a day window, a maximum article count and a catalog
 * list that starts empty.
 */
namespace Alvedor.Api.Service.Dto.Mobilermonteur
{
   public class DtoKatalogSyncEinstellungenMobV2 
   {
      public bool Lager { get; set; }
      public bool Strukturartikel { get; set; }
      public uint VerwendeteArtikelSeitDays { get; set; }
      public int MaxArtikel { get; set; }
      public List<string> Kataloge { get; set; } = new();
   }
}
