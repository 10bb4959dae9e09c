/*
 * Pairs an integer Id with an integer Anzahl in one transfer object.
 */
namespace Alvedor.Api.Service.Dto.Lizenzierung
{
   public class DtoBundleErhoehen
   {
      public int Id { get; set; }
      public int Anzahl { get; set; }
   }
}
