/*
 * Adds positions and attachments to the order info; both start as empty arrays, so enumeration
 * needs no null check unless set to null.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.MobilerMonteur;

public class DtoMobilerMonteurAuftragInfoKomplett : DtoMobilerMonteurAuftragInfo
{
   public IEnumerable<DtoMobilerMonteurPositionBase> Positionen { get; set; } =
      Array.Empty<DtoMobilerMonteurPositionBase>();

   public IEnumerable<DtoMobilerMonteurAnhang> Anhaenge { get; set; } = Array.Empty<DtoMobilerMonteurAnhang>();
}
