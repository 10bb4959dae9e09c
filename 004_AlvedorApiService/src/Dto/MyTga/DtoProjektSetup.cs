/*
 * Bundles lookup tables for project setup. Lookups is get-only and created with the object, while
 * its ProjektHauptstatus dictionary stays settable and starts as null.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.MyTga
{
    public class DtoProjektLookups
    {
        public IDictionary<int, string> ProjektHauptstatus { get; set; }
    }

    public class DtoProjektSetup
    {
        public DtoProjektLookups Lookups { get; } = new DtoProjektLookups();
    }
}
