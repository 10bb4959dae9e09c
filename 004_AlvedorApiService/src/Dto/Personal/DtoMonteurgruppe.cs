/*
 * Names a MonteurGruppe and lists its member links; the collection starts empty rather than null.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Personal
{
    public class DtoMonteurgruppe
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }

        public ICollection<DtoMonteurGruppePersonal> MonteurGruppePersonal { get; set; } = new List<DtoMonteurGruppePersonal>();
    }
}
