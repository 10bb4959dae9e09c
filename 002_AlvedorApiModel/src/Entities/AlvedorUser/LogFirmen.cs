/*
 * Holds one company with an int key, a short code and a name. FirmenZugaenge starts as an empty
 * HashSet and gathers the LogFirmenZugang records that point at a company by FirmenId.
 */
using System.Collections.Generic;

#nullable disable

namespace Alvedor.Api.Model.Entities.AlvedorUser
{
    public class LogFirmen
    {
        public LogFirmen()
        {
            FirmenZugaenge = new HashSet<LogFirmenZugang>();
        }

        public int FirmenId { get; set; }
        public string FirmenKuerzel { get; set; }
        public string FirmenBezeichnung { get; set; }

        public ICollection<LogFirmenZugang> FirmenZugaenge { get; set; }
    }
}
