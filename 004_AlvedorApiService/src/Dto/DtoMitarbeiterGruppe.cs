/*
 * Describes a group by id and label, with its members of a caller-chosen type T.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto
{
    public class DtoMitarbeiterGruppe<T>
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }

        public IEnumerable<T> Teilnehmer { get; set; }
    }
}
