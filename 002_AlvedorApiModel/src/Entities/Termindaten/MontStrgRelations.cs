/*
 * Links two appointments by id as predecessor and successor; both ids are optional.
 */
namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgRelations
    {
        public int RelationId { get; set; }
        public int? Predecessor { get; set; }
        public int? Successor { get; set; }
        public byte[] UpsizeTs { get; set; }
    }
}
