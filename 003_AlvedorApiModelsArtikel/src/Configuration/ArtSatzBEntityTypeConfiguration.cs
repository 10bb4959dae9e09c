/*
 * Maps ArtSatzB to table ARTSATZB with SQL Server column types for its dates, prices and long
 * texts; the relationship to ArtSatzA is configured on the ArtSatzA side.
 */
using Alvedor.Api.Models.Artikel.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Models.Artikel.Configuration;

internal class ArtSatzBEntityTypeConfiguration : IEntityTypeConfiguration<ArtSatzB>
{
    public void Configure(EntityTypeBuilder<ArtSatzB> builder)
    {
        builder.HasKey(e => e.Schluessel);

        builder.ToTable("ARTSATZB");

        // smalldatetime stores only whole minutes in a narrower range than DateTime, so a time of
        // 10:15:40 is saved as 10:16 and values outside that range are rejected by the server.
        builder.Property(e => e.AendDatum)
            .HasColumnType("smalldatetime");

        builder.Property(e => e.CreateDate)
            .HasColumnType("smalldatetime");

        builder.Property(e => e.GueltigDatum)
            .HasColumnType("smalldatetime");

        builder.Property(e => e.LoeschDat)
            .HasColumnType("smalldatetime");

        // With a database default configured, EF leaves this column out of the insert when the
        // value is null, so a new row with RichtPr unset is stored as 0; the same holds for the
        // other money properties below. money keeps four decimal places.
        builder.Property(e => e.RichtPr)
            .HasDefaultValueSql("(0)")
            .HasColumnType("money");

        builder.Property(e => e.SonderPreis)
            .HasDefaultValueSql("(0)")
            .HasColumnType("money");

        builder.Property(e => e.StreckenPr)
            .HasDefaultValueSql("(0)")
            .HasColumnType("money");

        builder.Property(e => e.Vaufruf)
            .HasColumnName("VAufruf")
            .HasColumnType("ntext");

        builder.Property(e => e.VkPreis1)
            .HasDefaultValueSql("(0)")
            .HasColumnType("money");

        builder.Property(e => e.VkPreis2)
            .HasDefaultValueSql("(0)")
            .HasColumnType("money");

        builder.Property(e => e.VkPreis3)
            .HasDefaultValueSql("(0)")
            .HasColumnType("money");

        builder.Property(e => e.VkPreisDemontage)
            .HasDefaultValueSql("(0)")
            .HasColumnType("money");

        builder.Property(e => e.VkPreisMontage)
            .HasDefaultValueSql("(0)")
            .HasColumnType("money");

        builder.Property(e => e.VkPreisWerkstatt)
            .HasDefaultValueSql("(0)")
            .HasColumnType("money");

        builder.Property(e => e.VkZubehor)
            .HasDefaultValueSql("(0)")
            .HasColumnType("money");

        builder.Property(e => e.ZuschlagSatz)
            .HasColumnType("ntext");
    }
}
