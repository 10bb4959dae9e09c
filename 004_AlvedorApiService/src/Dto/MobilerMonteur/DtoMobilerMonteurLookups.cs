/*
 * Two lookup tables that map integer keys to strings, for Status and AnhangArt.
 */
namespace Alvedor.Api.Service.Dto.MobilerMonteur;

public class DtoMobilerMonteurLookups
{
   public IDictionary<int, string> StatusBezeichnungen { get; set; }
   public IDictionary<int, string> AnhangArten { get; set; }
}
