/*
 * Has the same shape as the MyTga project setup: a get-only Lookups object whose
 * ProjektHauptstatus dictionary maps int codes to labels.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Odv
{
    public class DtoOdvProjektLookups
    {
        public IDictionary<int, string> ProjektHauptstatus { get; set; }
    }

    public class DtoOdvProjektSetup
    {
        public DtoOdvProjektLookups Lookups { get; } = new DtoOdvProjektLookups();
    }
}
