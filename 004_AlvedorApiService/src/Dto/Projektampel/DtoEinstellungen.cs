/*
 * Holds Projektampel settings: warning days, refresh interval in minutes, a mail address, default
 * follow-up time and two filters.
 */
using System;

namespace Alvedor.Api.Service.Dto.Projektampel
{
    public class DtoEinstellungen
    {
        public int WarnungBeiTagen { get; set; }

        public int AktualisierungsIntervallInMin { get; set; }

        public string AlvedorBoxEMailAdresse { get; set; }

        public TimeSpan DefaultWiedervorlageUhrzeit { get; set; }

        /// <summary>
        /// Both filters start as new objects, so they are not null unless a caller sets them so.
        /// </summary>
        public DtoBenutzergruppenFilter BenutzergruppenFilter { get; set; } = new DtoBenutzergruppenFilter();

        public DtoProjektFilter ProjektFilter { get; set; } = new DtoProjektFilter();
    }
}
