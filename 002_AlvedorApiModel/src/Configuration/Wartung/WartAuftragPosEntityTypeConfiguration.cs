/*
 * Maps WartAuftragPos with Id as key and binds UpsizeTs to the column upsize_ts instead of the
 * default column name.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartAuftragPosEntityTypeConfiguration : IEntityTypeConfiguration<WartAuftragPos>
{
    public void Configure(EntityTypeBuilder<WartAuftragPos> builder)
    {
        builder.HasKey(e => e.Id);
        builder.Property(e => e.UpsizeTs) 
            .HasColumnName("upsize_ts");
    }
}
