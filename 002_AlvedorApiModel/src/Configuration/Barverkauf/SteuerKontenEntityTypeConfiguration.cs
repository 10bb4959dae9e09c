/*
 * Maps SteuerKonten keyed by SteuerSchl, a name EF Core would not pick as key by convention.
 */
using Alvedor.Api.Model.Entities.Barverkauf;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Barverkauf;

internal class SteuerKontenEntityTypeConfiguration : IEntityTypeConfiguration<SteuerKonten>
{
    public void Configure(EntityTypeBuilder<SteuerKonten> builder)
    {
        builder.HasKey(e => e.SteuerSchl);
        // This maps UpsizeTs to the upsize_ts column, since the convention would expect a column
        // named UpsizeTs.
        builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
    }
}
