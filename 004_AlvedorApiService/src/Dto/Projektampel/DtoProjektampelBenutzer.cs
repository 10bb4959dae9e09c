/*
 * Extends DtoBenutzer with the user's Projektampel activities, which start as an empty HashSet
 * rather than null.
 */
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Benutzer;

namespace Alvedor.Api.Service.Dto.Projektampel
{
    public class DtoProjektampelBenutzer : DtoBenutzer
    {
        public IEnumerable<DtoProjektampelAktivitaet> Aktivitaeten { get; set; } = new HashSet<DtoProjektampelAktivitaet>();
    }
}
