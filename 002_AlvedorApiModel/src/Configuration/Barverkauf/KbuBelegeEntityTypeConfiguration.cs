/*
 * Maps KbuBelege with Id as key. Bookings attach to it through the relationship set in the
 * KbuBuchungen configuration.
 */
using Alvedor.Api.Model.Entities.Barverkauf;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Barverkauf;

internal class KbuBelegeEntityTypeConfiguration : IEntityTypeConfiguration<KbuBelege>
{
    public void Configure(EntityTypeBuilder<KbuBelege> builder)
    {
        builder.HasKey(e => e.Id);
        // QuittungsNr is declared without any setting, so it keeps its conventional column
        // mapping.
        builder.Property(e => e.QuittungsNr);
    }
}
