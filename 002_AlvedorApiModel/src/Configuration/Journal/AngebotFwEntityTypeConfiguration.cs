/*
 * Maps AngebotFw with AngebotsNr as primary key; apart from UpsizeTs, each property name must
 * match its column, since no other names are set.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal;

using Alvedor.Api.Model.Entities.Journal;

internal class AngebotFwEntityTypeConfiguration : IEntityTypeConfiguration<AngebotFw>
{
    public void Configure(EntityTypeBuilder<AngebotFw> builder)
    {
        builder.HasKey(e => e.AngebotsNr);

        builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");  // Mapping auf die Spalte mit der Bezeichnung 'upsize_ts'
    }
}
