/*
 * Plain data record pairing an optional license number with a hash string and a structure id.
 */
namespace Alvedor.Api.Model.Entities.Archivdaten
{
    public partial class AlvedorLizenz
    {
        public int Id { get; set; }
        public int? LizenzNr { get; set; }
        public string HashValue { get; set; }
        public string StrukturId { get; set; }
    }
}
