/*
 * Holds one group with an int key, a name and a description. GruppenZugaenge starts as an empty
 * HashSet and gathers the LogGruppenZugang records that tie users to a group.
 */
using System.Collections.Generic;

#nullable disable

namespace Alvedor.Api.Model.Entities.AlvedorUser
{
    public class LogGruppen
    {
        public LogGruppen()
        {
            GruppenZugaenge = new HashSet<LogGruppenZugang>();
        }

        public int Id { get; set; }
        public string Gruppenname { get; set; }
        public string Beschreibung { get; set; }

        public ICollection<LogGruppenZugang> GruppenZugaenge { get; set; }
    }
}
