/*
 * Maps MontStrgRelations for Entity Framework Core with RelationId as the key.
 */
namespace Alvedor.Api.Model.Configuration.Termindaten
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Termindaten;

    internal class MontStrgRelationsEntityTypeConfiguration : IEntityTypeConfiguration<MontStrgRelations>
    {
        public void Configure(EntityTypeBuilder<MontStrgRelations> builder)
        {
            builder.HasKey(e => e.RelationId);

            // UpsizeTs is bound to upsize_ts, a column whose name differs from the property in
            // case and by its underscore.
            builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
        }
    }
}
