/*
 * Describes one attachment by Id, AnhangArt, file name and extension, description, and the
 * optional Pflicht and Dokumenttyp values.
 */
using Alvedor.Api.Model.Values.Montageauftrag;

namespace Alvedor.Api.Service.Dto.MobilerMonteur;

public class DtoMobilerMonteurAnhang
{
   public int Id { get; set; }
   public AnhangArt Art { get; set; }
   public string Dateiname { get; set; }
   public string Dateiendung { get; set; }
   public string Beschreibung { get; set; }
   public bool OneWay { get; set; }
   public bool? Pflicht { get; set; }
   public string? Dokumenttyp { get; set; }
}
