/*
 * Extends DtoImportInfo with an attachment type, an optional description and an optional order
 * number; the Unterschrift subclass adds Zeitpunkt and UnterzeichnerName, so every signature
 * import also carries these attachment fields.
 */
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Azure;

namespace Alvedor.Api.Service.Dto.MobilerMonteur;

public class DtoImportInfoMobilerMonteurAnhang : DtoImportInfo
{
   public AnhangArt AnhangArt { get; set; }
   public string? Beschreibung { get; set; }
   public string? MontageauftragNummer { get; set; }
}

public class DtoImportInfoMobilerMonteurUnterschrift : DtoImportInfoMobilerMonteurAnhang
{
   public DateTime Zeitpunkt { get; set; }
   public string UnterzeichnerName { get; set; }
}
