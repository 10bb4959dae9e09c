/*
 * Image bytes stored per position, tagged with PosKey and ProjNr, plus an UpsizeTs byte array and
 * a check date.
 */
using System;

namespace Alvedor.Api.Model.Entities.Regie
{
    public partial class RegiePosBilder
    {
        public string PosKey { get; set; }
        public string ProjNr { get; set; }
        public byte[] PosBild { get; set; }
        public byte[] UpsizeTs { get; set; }
        public DateTime? CheckDate { get; set; }
    }
}
