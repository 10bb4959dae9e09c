/*
 * Maps SachKonten keyed by KontoNr, which EF Core would not infer as a key on its own.
 */
using Alvedor.Api.Model.Entities.Barverkauf;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Barverkauf;

internal class SachKontenEntityTypeConfiguration : IEntityTypeConfiguration<SachKonten>
{
    public void Configure(EntityTypeBuilder<SachKonten> builder)
    {
        builder.HasKey(e => e.KontoNr);
        // Without HasColumnName, the convention would map this property to a column called
        // UpsizeTs.
        builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
    }
}
