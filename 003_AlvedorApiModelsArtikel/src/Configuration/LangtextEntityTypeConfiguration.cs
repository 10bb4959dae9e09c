/*
 * Maps Langtext to table LANGTEXT keyed by LangtextNr, renaming Text and TextRtf to the columns
 * Langtext and LangtextRTF.
 */
using Alvedor.Api.Models.Artikel.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Models.Artikel.Configuration;

internal class LangtextEntityTypeConfiguration : IEntityTypeConfiguration<Langtext>
{
    public void Configure(EntityTypeBuilder<Langtext> builder)
    {
        builder.HasKey(e => e.LangtextNr);

        builder.ToTable("LANGTEXT");

        builder.Property(e => e.AbhDat)
            .HasColumnType("smalldatetime");

        builder.Property(e => e.AbhNr)
            .HasColumnType("ntext");

        // C# forbids a member named like its enclosing class, so the property cannot carry the
        // column name Langtext itself.
        builder.Property(e => e.Text)
            .HasColumnName("Langtext")
            .HasColumnType("ntext");

        builder.Property(e => e.TextRtf)
            .HasColumnName("LangtextRTF")
            .HasColumnType("ntext");
    }
}
