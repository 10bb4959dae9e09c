/*
 * Groups the seven address roles of a maintained plant with its number, name and Anlagenart. None
 * of the addresses has an initializer, so each reads null until it is assigned.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;

public class DtoWartungInfo
{
   public DtoAdresseDetails Anlage { get; set; }
   public DtoAdresseDetails Rechnung { get; set; }
   public DtoAdresseDetails Eigentuemer { get; set; }
   public DtoAdresseDetails Hausmeister { get; set; }
   public DtoAdresseDetails Hausverwalter { get; set; }
   public DtoAdresseDetails Mieter { get; set; }
   public DtoAdresseDetails Paechter { get; set; }

   public string AnlagenNr { get; set; }
   public string AnlagenBezeichnung { get; set; }
   public Anlagenart Anlagenart { get; set; }
}
