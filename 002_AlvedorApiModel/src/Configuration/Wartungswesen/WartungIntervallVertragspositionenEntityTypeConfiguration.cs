/*
 * Maps WartungIntervallVertragsPositionen to WartungsIntervallVertragsPositionen. It gives both id
 * columns an Fk prefix and ties each row to the single entity behind Vertrag.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Wartungswesen;

    internal class WartungIntervallVertragspositionenEntityTypeConfiguration : IEntityTypeConfiguration<WartungIntervallVertragsPositionen>
    {
        public void Configure(EntityTypeBuilder<WartungIntervallVertragsPositionen> builder)
        {
            builder.ToTable("WartungsIntervallVertragsPositionen");
            builder.HasKey(a => a.Id);
            builder.Property(e => e.IntervallId).HasColumnName("FkIntervallId");
            builder.Property(e => e.VertragsId).HasColumnName("FkVertragsId");
            // VertragsId, stored as FkVertragsId, is the foreign key. WithMany() without an
            // argument leaves the principal without a collection, so the link can be navigated
            // only from this side.
            builder.HasOne(e => e.Vertrag).WithMany().HasForeignKey(d => d.VertragsId);
        }
    }
}
