/*
 * Typed text entry attached to an order by ProjNr. InfoType is a free string, and CheckDate holds
 * a timestamp.
 */
using System;

namespace Alvedor.Api.Model.Entities.Regie
{
    public partial class RegieInfo
    {
        public string RegieInfoId { get; set; }
        public string ProjNr { get; set; }
        public string InfoType { get; set; }
        public string Info { get; set; }
        public DateTime? CheckDate { get; set; }
    }
}
