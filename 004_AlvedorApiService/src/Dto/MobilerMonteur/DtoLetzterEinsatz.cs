/*
 * Holds a MonteurName, a PersNr and a Datum as one record.
 */
namespace Alvedor.Api.Service.Dto.MobilerMonteur
{
   public class DtoLetzterEinsatz
   {
      public string MonteurName {get; set;}
      public int PersNr {get; set;}
      public DateTime Datum {get; set;}
   }
}
