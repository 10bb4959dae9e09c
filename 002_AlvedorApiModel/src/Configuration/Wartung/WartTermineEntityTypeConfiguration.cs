/*
 * Maps WartTermine with TerminKey as key. MontStrgTermineId goes to column FkMontStrgTermine, the
 * same column name WartAuftraege uses, and UpsizeTs goes to upsize_ts.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartTermineEntityTypeConfiguration : IEntityTypeConfiguration<WartTermine>
{
    public void Configure(EntityTypeBuilder<WartTermine> builder)
    {
        builder.HasKey(e => e.TerminKey);

        builder.Property(e => e.MontStrgTermineId)
            .HasColumnName("FkMontStrgTermine");

        builder.Property(e => e.UpsizeTs) 
            .HasColumnName("upsize_ts");
    }
}
