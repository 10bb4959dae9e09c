/*
 * Stores one image as raw bytes for a PosKey within a ProjNr.
 */
namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public class PosBilder
    {
        public string PosKey { get; set; }
        public string ProjNr { get; set; }
        public byte[] PosBild { get; set; }
        public byte[] UpsizeTs { get; set; }
    }
}
