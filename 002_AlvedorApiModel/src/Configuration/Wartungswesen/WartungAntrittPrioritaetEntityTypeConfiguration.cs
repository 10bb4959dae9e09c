/*
 * Maps WartungAntrittPrioritaet to the WartungsAntrittsPrioritaeten table, with Id as the primary
 * key.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungAntrittPrioritaetEntityTypeConfiguration : IEntityTypeConfiguration<WartungAntrittPrioritaet>
{
    public void Configure(EntityTypeBuilder<WartungAntrittPrioritaet> builder)
    {
        builder.ToTable("WartungsAntrittsPrioritaeten");
        builder.HasKey(e => e.Id);
        // The key is stored in the Kennziffer column, so every read or write of Id goes through
        // that column.
        builder.Property(e => e.Id).HasColumnName("Kennziffer");
    }
}
