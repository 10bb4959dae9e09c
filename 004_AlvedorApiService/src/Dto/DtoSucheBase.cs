/*
 * Search input whose public term defaults to an empty string. Begriffe and Filter are internal, so
 * only code in this assembly sets them.
 */
using Alvedor.Api.Service.Dto.Vorgangssuche;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto
{
    public class DtoSucheBase
    {
        public string Suchbegriff { get; set; } = "";

        internal IEnumerable<string> Begriffe { get; set; }

        internal IEnumerable<DtoVorgangSucheFilter> Filter { get; set; }
    }
}
