/*
 * Maps ErlKonten with Id as primary key and links UpsizeTs to its differently named column; other
 * properties are left to convention here.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal;

using Alvedor.Api.Model.Entities.Journal;

internal class ErlKontenEntityTypeConfiguration : IEntityTypeConfiguration<ErlKonten>
{
    public void Configure(EntityTypeBuilder<ErlKonten> builder)
    {
        builder.HasKey(e => e.Id);

        builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");  // Mapping auf die Spalte mit der Bezeichnung 'upsize_ts'
    }
}
