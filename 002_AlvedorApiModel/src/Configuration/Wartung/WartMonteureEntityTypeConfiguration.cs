/*
 * Maps WartMonteure with PersNr as primary key and binds UpsizeTs to the column upsize_ts rather
 * than the property name.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartMonteureEntityTypeConfiguration : IEntityTypeConfiguration<WartMonteure>
{
    public void Configure(EntityTypeBuilder<WartMonteure> builder)
    {
        builder.HasKey(e => e.PersNr);
        builder.Property(e => e.UpsizeTs) 
            .HasColumnName("upsize_ts");
    }
}
