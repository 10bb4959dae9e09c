/*
 * Maps MontStrgPers with Id as its key and one renamed column.
 */
namespace Alvedor.Api.Model.Configuration.Termindaten
{
    using Alvedor.Api.Model.Entities.Termindaten;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;

    internal class MontStrgPersEntityTypeConfiguration : IEntityTypeConfiguration<MontStrgPers>
    {
        public void Configure(EntityTypeBuilder<MontStrgPers> builder)
        {
            builder.HasKey(e => e.Id);
            // TerminId reads and writes the FkTerminId column; this configuration declares no
            // relationship for it, so it is mapped as a plain value here.
            builder.Property(e => e.TerminId).HasColumnName("FkTerminId");
        }
    }
}
