/*
 * Maps WartSelektVertrag with Selekt as its primary key, the same key name WartSelektAnlage uses,
 * and binds UpsizeTs to upsize_ts.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartSelektVertragEntityTypeConfiguration : IEntityTypeConfiguration<WartSelektVertrag>
{
    public void Configure(EntityTypeBuilder<WartSelektVertrag> builder)
    {
        builder.HasKey(e => e.Selekt);
        builder.Property(e => e.UpsizeTs) 
            .HasColumnName("upsize_ts");
    }
}
